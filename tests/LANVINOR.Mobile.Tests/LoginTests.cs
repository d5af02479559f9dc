/*
 * Drives the app's login and PIN screens on a Phone and provides the helpers that the other test
 * classes use to reach a logged-in main screen. NewDataDir gives each Phone its own temp
 * directory, so a new Phone opens at the login form. The returning-user test gives one directory
 * to two Phones in turn, so the second starts with the login the first one saved. LoggedIn builds
 * on LogIn, and OpenTab builds on LoggedIn, each asserting that its wait succeeded; the caller
 * gets the phone and disposes it.
 */
using System;
using System.IO;
using AndroidDevice;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// The first screens through the phone against the API stand-in: the first start and the
    /// return of a user with a saved login.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class LoginTests
    {
        /// <summary>
        /// The "N" form of a new Guid is 32 hex digits with no dashes, so each call names a
        /// directory no earlier test has used.
        /// </summary>
        internal static string NewDataDir() => Path.Combine(Path.GetTempPath(), "lanvinor-phone-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Fills both fields by their view ids and taps the button, but waits for nothing, so each
        /// caller asserts whatever screen follows.
        /// </summary>
        internal static void LogIn(Phone phone, string email, string password)
        {
            phone.Type("textEnterEmail", email);
            phone.Type("textEnterPassword", password);
            phone.Tap("buttonLogin");
        }

        /// <summary>A new phone on which anna, who has a PIN, has logged in: MainActivity shows.</summary>
        internal static Phone LoggedIn()
        {
            Phone phone = new Phone(NewDataDir());
            Assert.True(phone.WaitFor("buttonLogin"));
            LogIn(phone, "anna.walker@example.com", "Milking-2025");
            Assert.True(phone.WaitFor(() => phone.CurrentActivity is LANVINOR.Mobile.Droid.Activities.MainActivity));
            return phone;
        }

        /// <summary>LoggedIn, then a tab tapped, once the screen shows the given text.</summary>
        internal static Phone OpenTab(string tab, string shown)
        {
            Phone phone = LoggedIn();
            phone.Tap(tab);
            Assert.True(phone.WaitFor(shown));
            return phone;
        }

        /// <summary>
        /// Taps one key per character, with the prefix naming the key ids: the PIN setup screen
        /// uses "button" + digit and the lock screen uses "button_" + digit, as the tests below
        /// pass.
        /// </summary>
        private static void EnterPin(Phone phone, string prefix, string pin)
        {
            foreach (char digit in pin)
            {
                phone.Tap(prefix + digit);
            }
        }

        [Fact]
        public void FirstStart_WrongPasswordThenLogInAndCreatePin_OpensMain()
        {
            using (Phone phone = new Phone(NewDataDir()))
            {
                Assert.True(phone.WaitFor("buttonLogin"));

                // A wrong password brings up an error dialog, which Ok dismisses before the second
                // try with the right password.
                LogIn(phone, "ben.taylor@example.com", "wrong");
                Assert.Contains("Your Email Address or Password was incorrect.", phone.Screen());
                phone.Dialog("Ok");

                LogIn(phone, "ben.taylor@example.com", "Kiwifruit-2025");
                phone.Tap("buttonPINSet");
                // A sixth digit is not taken: the PIN is the five digits the bubbles show.
                EnterPin(phone, "button", "135791");
                phone.Tap("buttonOk");
                // The second entry confirms the PIN; it matches the five digits kept from the
                // first entry, so Ok leads on to MainActivity.
                EnterPin(phone, "button", "13579");
                phone.Tap("buttonOk");

                Assert.True(phone.WaitFor(() => phone.CurrentActivity is LANVINOR.Mobile.Droid.Activities.MainActivity));
            }
        }

        [Fact]
        public void ReturningUser_LockScreenRefusesWrongPinAndUnlocksWithPin()
        {
            // The first phone is disposed after logging in, and the second reuses its directory,
            // so it opens at the lock screen rather than the login form.
            string dataDir = NewDataDir();
            using (Phone phone = new Phone(dataDir))
            {
                Assert.True(phone.WaitFor("buttonLogin"));
                LogIn(phone, "anna.walker@example.com", "Milking-2025");
                Assert.True(phone.WaitFor(() => phone.CurrentActivity is LANVINOR.Mobile.Droid.Activities.MainActivity));
            }

            using (Phone phone = new Phone(dataDir))
            {
                Assert.True(phone.WaitFor("label_logout"));

                // On the lock screen, button_logout opens ContactActivity, and Back returns to the
                // lock screen, where the PIN keys are then pressed.
                phone.Tap("button_logout");
                Assert.True(phone.WaitFor(() => phone.CurrentActivity is LANVINOR.Mobile.Droid.Activities.ContactActivity));
                phone.Back();

                EnterPin(phone, "button_", "54321");
                // A wrong PIN keeps the lock screen and shows this message; the right PIN then
                // opens MainActivity.
                Assert.Contains("Incorrect PIN entered, Please try again", phone.Screen());

                EnterPin(phone, "button_", "12345");
                Assert.True(phone.WaitFor(() => phone.CurrentActivity is LANVINOR.Mobile.Droid.Activities.MainActivity));
            }
        }
    }
}

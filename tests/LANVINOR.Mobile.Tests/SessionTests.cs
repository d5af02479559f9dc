using System;
using System.Reflection;
using AndroidDevice;
using LANVINOR.Backend;
using LANVINOR.Backend.API;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// About, and the session's end through the phone against the API stand-in: the idle timeout
    /// that locks it, and a session the server no longer knows.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class SessionTests
    {
        [Fact]
        public void About_ShowsTheVersion_AndAfterTheIdleTimeTheLockScreenUnlocksWithThePin()
        {
            using (Phone phone = LoginTests.LoggedIn())
            {
                phone.Menu("action_about");
                Assert.True(phone.WaitFor("AboutVersionNumber TextView \"LANVINOR Online, Android v3.0.0\""));
                phone.Menu("home");
                Assert.True(phone.WaitFor(() => phone.CurrentActivity is MainActivity));

                typeof(SharedBackend).GetField("m_lastActivity", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(SharedBackend.Instance, DateTime.Now.AddMinutes(-11));
                phone.Menu("action_about");
                Assert.True(phone.WaitFor("snackbar: For security, LANVINOR Gen 3 has been timed out."));
                Assert.False(Controller.IsSessionActive);

                foreach (char digit in "12345")
                {
                    phone.Tap("button_" + digit);
                }
                Assert.True(phone.WaitFor(() => phone.CurrentActivity is MainActivity));
                Assert.True(Controller.IsSessionActive);
            }
        }

        [Fact]
        public void SessionEndedOnTheServer_ShowsLoginExpired_AndOkReturnsToTheLoginForm()
        {
            using (Phone phone = LoginTests.LoggedIn())
            {
                HTTP.Get(RestAPIBase.BuildUrl("authentication/session/destroy?session_id=" + Controller.SessionID), out enResult ended);
                Assert.Equal(enResult.Success, ended);

                phone.Tap("tab_sites");
                Assert.True(phone.WaitFor("dialog: Your Login has expired. You will now be taken back to the Login screen."));
                // The logout that OK starts fails on the server too, as the session is gone, and
                // still reaches the login form with the stored login cleared.
                phone.Dialog("Ok");
                Assert.True(phone.WaitFor(() => phone.CurrentActivity is LoginActivity && phone.Screen().Contains("buttonLogin")));
                Assert.False(phone.CurrentActivity.GetSharedPreferences("login_prefs", Android.Content.FileCreationMode.Private).GetBoolean("isLoggedIn", true));
            }
        }
    }
}

/*
 * Runs two rounds of 5-digit PIN entry on a custom keypad and submits them to the backend. All
 * keypad buttons route to KeyboardClick by their view tags: digits append to the text field and
 * fill one more of five bubbles, del removes one, and the OK button's own tag switches from ok
 * (first entry) to done (confirmation). Pin_TextChanged reacts to each text change and enables the
 * button only at 5 characters. On done, CheckPinEntry sends both entries to CreatePIN, then either
 * opens the home screen, shows Incorrect PIN with a shake, or shows an error. Saved state carries
 * the bubble count, stage and first PIN across recreation.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using LANVINOR.Mobile.DataTypes;

using LANVINOR.Backend;

using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using LANVINOR.Mobile.Droid.Activities;
using Android.Text;

namespace LANVINOR.Mobile.Droid.Fragments.Login
{
    public class LoginPinCreate : Fragment
    {
        /// <summary>
        /// Preferences name shared with LoginMain, which writes the same login status after a login
        /// that needs no PIN setup.
        /// </summary>
        static string LOGIN_PREFS = "login_prefs";

        View m_view;

        TextView m_label;
        EditText m_pin;
        Button m_okButton;

        /// <summary>
        /// First-round entry, held while the user types the confirmation; it is set when the
        /// ok-tagged button is tapped and sent together with the second entry.
        /// </summary>
        string m_firstPIN;
        /// <summary>
        /// Count of filled bubbles, 0 to 5, kept in step with the text length by IncreasePinNumber
        /// and DecreasePinNumber; bubble n is the view tagged "pin" followed by n.
        /// </summary>
        int m_numOfPIN;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Saves the bubble count, the OK button's tag (its stage) and the first PIN; the typed
        /// digits themselves are not among these keys.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutInt("numEntered", m_numOfPIN);
            outState.PutString("okTag", m_okButton.Tag.ToString());
            outState.PutString("firstPin", m_firstPIN);
        }

        /// <summary>
        /// Rebuilds the keypad state from the saved keys. The bubbles are refilled by calling
        /// IncreasePinNumber once per saved digit: a saved count of 3 fills pin1 to pin3 and leaves
        /// m_numOfPIN at 3. The button is then derived from the count: anything but 5 disables it
        /// with the stage's prompt, and exactly 5 enables it with the stage's tap hint.
        /// </summary>
        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);

            if (savedInstanceState != null)
            {
                System.Console.WriteLine(m_pin.Text + " " + m_numOfPIN);
                // Restore pin
                var save = savedInstanceState.GetInt("numEntered");
                System.Console.WriteLine("Retrieved " + save);
                for (int i = 0; i < save; i++)
                {
                    IncreasePinNumber();
                }

                System.Console.WriteLine("Looped " + m_numOfPIN);

                // Restore Button Ok/Done
                var okTag = savedInstanceState.GetString("okTag");
                m_okButton.Tag = okTag;
                // Any tag other than done shows Next.
                m_okButton.Text = okTag == "done" ? "Done" : "Next";

                // Restore Button click-ability
                if(save != 5)
                {
                    m_okButton.Alpha = 0.26f;
                    m_okButton.Enabled = false;
                    m_label.Text = m_okButton.Tag.ToString() == "ok" ? "PIN must contain 5 numbers" : "Please Re Enter PIN";
                }
                else
                {
                    m_okButton.Alpha = 1;
                    m_okButton.Enabled = true;
                    if (m_okButton.Tag.ToString() == "ok")
                    {
                        m_label.Text = "Tap NEXT when finished";
                    }
                    else
                    {
                        m_label.Text = "Tap DONE to Create PIN";
                    }
                }

                // Restore firstPin
                m_firstPIN = savedInstanceState.GetString("firstPin");
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.frag_login_pincreate, container, false);

            // Setup Controls
            m_label = m_view.FindViewById<TextView>(Resource.Id.loginPINLabel);
            m_pin = m_view.FindViewById<EditText>(Resource.Id.loginPINText);
            m_pin.TextChanged += Pin_TextChanged;
            m_view.FindViewById<ImageView>(Resource.Id.loginLogo).SetImageResource(Resource.Drawable.GreyLogo);

            m_label.Text = "Create your new PIN";

            //Setup Keyboard Events
            InitializeKeyboard();

            return m_view;
        }

        /// <summary>
        /// Every keypad control, including OK, delete and cancel, shares KeyboardClick, which tells
        /// them apart only by their Tag values, so each control needs a tag for the handler to
        /// read.
        /// </summary>
        private void InitializeKeyboard()
        {
            // Numbers
            m_view.FindViewById<Button>(Resource.Id.button1).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button2).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button3).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button4).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button5).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button6).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button7).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button8).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button9).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button0).Click += KeyboardClick;

            // Accept Button
            m_view.FindViewById<TextView>(Resource.Id.altMsgText).Visibility = ViewStates.Gone;
            m_okButton = m_view.FindViewById<Button>(Resource.Id.buttonOk);
            m_okButton.Click += KeyboardClick;

            // Delete Button
            m_view.FindViewById<ImageButton>(Resource.Id.buttonFilterByFoodTypeDelete).Click += KeyboardClick;

            // Cancel Button
            m_view.FindViewById<Button>(Resource.Id.buttonCancel).Click += KeyboardClick;
        }

        /// <summary>
        /// Fills the next bubble and bumps the count, doing nothing once 5 are filled; a missing
        /// tagged view only skips the drawing, not the count.
        /// </summary>
        private void IncreasePinNumber()
        {
            if (m_numOfPIN < 5)
            {
                m_numOfPIN++;

                var bubble = m_view.FindViewWithTag("pin" + m_numOfPIN) as ImageView;
                if (bubble != null)
                    bubble.SetBackgroundResource(Resource.Drawable.login_pinindiv_full);
            }
        }

        /// <summary>
        /// Empties all five bubbles, zeroes the count and clears the text; clearing the text raises
        /// Pin_TextChanged with length 0, so callers set their own label afterwards.
        /// </summary>
        private void ResetPinNumber()
        {

            m_view.FindViewById<ImageView>(Resource.Id.loginPINBubble1).SetBackgroundResource(Resource.Drawable.login_pinindiv_empty);
            m_view.FindViewById<ImageView>(Resource.Id.loginPINBubble2).SetBackgroundResource(Resource.Drawable.login_pinindiv_empty);
            m_view.FindViewById<ImageView>(Resource.Id.loginPINBubble3).SetBackgroundResource(Resource.Drawable.login_pinindiv_empty);
            m_view.FindViewById<ImageView>(Resource.Id.loginPINBubble4).SetBackgroundResource(Resource.Drawable.login_pinindiv_empty);
            m_view.FindViewById<ImageView>(Resource.Id.loginPINBubble5).SetBackgroundResource(Resource.Drawable.login_pinindiv_empty);

            m_numOfPIN = 0;

            m_pin.Text = "";
        }

        /// <summary>
        /// Empties the highest filled bubble before lowering the count, the reverse order of
        /// IncreasePinNumber, so both use the same bubble index for a given digit.
        /// </summary>
        private void DecreasePinNumber()
        {
            if (m_numOfPIN > 0)
            {
                var bubble = m_view.FindViewWithTag("pin" + m_numOfPIN) as ImageView;
                if (bubble != null)
                    bubble.SetBackgroundResource(Resource.Drawable.login_pinindiv_empty);

                m_numOfPIN--;
            }
        }

        private void KeyboardClick(object sender, EventArgs e)
        {
            string tag = ((View)sender).Tag.ToString();
            switch (tag)
            {
                case "del":
                    // Removing a character raises Pin_TextChanged, which disables the button again
                    // below 5 characters.
                    m_pin.Text = m_pin.Text.Length > 0 ? m_pin.Text.Substring(0, m_pin.Text.Length - 1) : "";
                    DecreasePinNumber();
                    break;
                case "ok":
                    // ResetPinNumber runs after the text is copied because it clears the field,
                    // and the label is set after the reset so it replaces the message the
                    // text-changed handler writes.
                    m_firstPIN = m_pin.Text;
                    ResetPinNumber();
                    m_label.Text = "Please Re Enter PIN";
                    m_okButton.Alpha = 0.26f;
                    m_okButton.Enabled = false;
                    // From here the same button reports done, which routes its next tap to
                    // CheckPinEntry.
                    m_okButton.Text = "Done";
                    m_okButton.Tag = "done";
                    break;
                case "done":
                    CheckPinEntry(m_firstPIN, m_pin.Text);
                    break;
                case "cancel":
                    // Returns to the fragment below this one on the back stack without creating a
                    // PIN.
                    FragmentManager.PopBackStack();
                    break;
                default:
                    // The text stops at 5 characters, as the bubble count does, and the button is
                    // enabled only at exactly 5 characters.
                    if (m_pin.Text.Length < 5)
                        m_pin.Text += tag;
                    // Called even when the text is full; IncreasePinNumber itself stops at 5.
                    IncreasePinNumber();
                    break;
            }
        }

        /// <summary>
        /// Submits both entries on a pool task behind a progress dialog and handles the nullable
        /// result on the UI thread. Success saves the session and opens the home screen as a fresh
        /// task, and any other non-null value goes to the shared error dialog helper.
        /// </summary>
        private void CheckPinEntry(string first, string second)
        {
            // Show Loading Dialog
            ProgressDialog dialog = ProgressDialog.Show(Activity, "", "Creating PIN...", true);
            dialog.Show();

            // Run Code on new thread
            Task.Factory.StartNew(() =>
            {
                // Attempt to create a pin code is set
                enResult? result = SharedBackend.Instance.CreatePIN(first, second);

                return result;
            }).ContinueWith(task =>
            {
                Activity.RunOnUiThread(() =>
                {
                    // Dismiss dialog
                    dialog.Dismiss();

                    // A null result means the PIN was not created. The entry is cleared, the
                    // button disabled, the bubbles shake, and m_firstPIN and the "done" tag are
                    // kept, so the user re-enters only the confirmation.
                    if (task.Result == null)
                    {
                        // somthing is wrong

                        ResetPinNumber();
                        // Set after ResetPinNumber for the same reason as in the ok case: the
                        // reset's text change would otherwise leave its own label.
                        m_label.Text = "Incorrect PIN";
                        m_okButton.Alpha = 0.26f;
                        m_okButton.Enabled = false;

                        // Load animation
                        Animation anim = AnimationUtils.LoadAnimation(Activity, Resource.Animation.pinGone);
                        // The pinGone animation plays on the bubble row to mark the failed
                        // attempt.
                        m_view.FindViewById<LinearLayout>(Resource.Id.wrapBubbles).StartAnimation(anim);
                    }
                    else if (task.Result.Value == enResult.Success)
                    {
                        // Save login details
                        HelperMethods.SetLoginStatusInPreferences(Activity, LOGIN_PREFS, true, Controller.SessionID, Controller.UserID);

                        // Set Flag and go to home page
                        Intent intent = new Intent(Activity, typeof(MainActivity));
                        // NewTask with ClearTask removes the login screens from the task.
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                        StartActivity(intent);
                    }
                    else
                    {
                        // Show error dialog
                        Android.Support.V7.App.AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result.Value);

                        if (alert != null)
                        {
                            alert.Show();
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Keeps the button and label in step with the text length. With 1 to 4 characters the
        /// button is disabled and the stage's prompt is shown; with 5 or more it is enabled with
        /// the NEXT or DONE hint, depending on the tag. At length 0 only the label changes and the
        /// button keeps its current state.
        /// </summary>
        private void Pin_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(m_pin.Text.Length == 0)
            {
                // Screen Reset
                m_label.Text = "Create your new Pin";
            }
            else if(m_pin.Text.Length < 5)
            {
                // change to instructions message
                m_okButton.Alpha = 0.26f;
                m_okButton.Enabled = false;
                m_label.Text = m_okButton.Tag.ToString() == "ok" ? "PIN must contain 5 numbers" : "Please Re Enter PIN";
            }
            else if(m_okButton.Tag.ToString() == "ok")
            {
                // Make button active and change message to ActivateNext
                m_okButton.Alpha = 1;
                m_okButton.Enabled = true;
                m_label.Text = "Tap NEXT when finished";
            }
            else
            {
                // Make button active and change message to ActivateDone
                m_okButton.Alpha = 1;
                m_okButton.Enabled = true;
                m_label.Text = "Tap DONE to Create PIN";
            }
        }
    }
}

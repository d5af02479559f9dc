/*
 * Runs a five-digit PIN pad that sends the entered PIN to the backend's Unlock call. A key tap
 * whose tag is not a command appends that tag to a hidden EditText and darkens one dot. PinChanged
 * watches that text and, at exactly five characters, starts the unlock on a background task. On
 * success it opens MainActivity; otherwise it clears the PIN. The dot count m_numberOfPIN and the
 * EditText text move together through IncreasePinNumber, DecreasePinNumber and ResetPinNumber, and
 * both are saved and restored when the fragment is recreated.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Backend;
using LANVINOR.Mobile.Droid.Helpers;
using Android.Content.PM;
using Android.Views.Animations;
using Android.Support.Design.Widget;
using Android.Graphics;
using System.Threading.Tasks;

namespace LANVINOR.Mobile.Droid.Fragments.Login
{
    public class LoginLockScreen : Fragment
    {
        /// <summary>
        /// Passed to MainActivity as the "destination" extra after a successful unlock.
        /// </summary>
        String m_destination = "";
        View m_view;
        EditText m_enteredPinText;
        TextView m_labelMessage;
        /// <summary>
        /// Preferences name handed to SetLoginStatusInPreferences when a logout succeeds.
        /// </summary>
        private static string LOGIN_PREFS = "login_prefs";
        int m_handleHeight;

        /// <summary>
        /// Number of darkened PIN dots, kept between 0 and 5; dot n is found by the view tag "pin"
        /// + n.
        /// </summary>
        int m_numberOfPIN;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Both values are saved so OnCreateView can repaint the dots and refill the text after
            // recreation.
            outState.PutInt("currentPin", m_numberOfPIN);
            outState.PutString("enteredPin", m_enteredPinText.Text);

            base.OnSaveInstanceState(outState);
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.FragmentLoginLockScreen, container, false);

            //Set Header
            var buttonAddTimeline = m_view.FindViewById<Button>(Resource.Id.button_addTimeline);
            // The shared header's add-timeline button is hidden, and its logout image is reused as
            // a contact button.
            buttonAddTimeline.Visibility = ViewStates.Invisible;

            var buttonLogout = m_view.FindViewById<ImageView>(Resource.Id.button_logout);
            buttonLogout.SetImageResource(Resource.Drawable.contact);
            buttonLogout.Click += ContactClicked;

            m_enteredPinText = m_view.FindViewById<EditText>(Resource.Id.edit_enteredPin);
            // PinChanged is subscribed before the saved text is restored below, so restoring that
            // text also raises it.
            m_enteredPinText.TextChanged += PinChanged;
            m_labelMessage = m_view.FindViewById<TextView>(Resource.Id.label_message);

            //Setup keyboard buttons.
            InitializeKeyboard();

            //Handle session ended
            if (Activity.Intent.GetBooleanExtra("timedOut", false))
            {
                // The empty action only gives the indefinite snackbar an OK button that dismisses
                // it.
                Snackbar snackbar = Snackbar.Make(m_view, "For security, LANVINOR Gen 3 has been timed out.", Snackbar.LengthIndefinite).SetAction("OK", (s) => { });
                snackbar.Show();
            }

            //Handle low memory
            if (savedInstanceState != null)
            {
                m_numberOfPIN = savedInstanceState.GetInt("currentPin");

                // Repaints dots 1 through the saved count; for example, a count of 3 darkens pin1,
                // pin2 and pin3.
                for (int i = 1; i <= m_numberOfPIN; i++)
                {
                    var dot = m_view.FindViewWithTag("pin" + i.ToString()) as ImageView;
                    dot?.SetBackgroundResource(Resource.Drawable.circle_dark);
                }

                // Assigning the text raises PinChanged, so a restored five-character PIN starts
                // the unlock again.
                m_enteredPinText.Text = savedInstanceState.GetString("enteredPin");
            }

            return m_view;
        }

        /// <summary>
        /// Shows the overlay only when both progress views exist in the given view; the transparent
        /// background is brought in front of the other views.
        /// </summary>
        static void ShowLoading(View theView)
        {
            var progressIndicator = theView.FindViewById<ProgressBar>(Resource.Id.progressActivityIndicator);
            var progressBackground = theView.FindViewById<LinearLayout>(Resource.Id.progressBackground);

            if (progressIndicator != null && progressBackground != null)
            {
                progressBackground.SetBackgroundColor(Color.Transparent);
                progressBackground.BringToFront();
                progressBackground.Visibility = ViewStates.Visible;

                progressIndicator.Indeterminate = true;
            }
        }

        /// <summary>
        /// Mirrors ShowLoading: it stops the indeterminate spinner and hides the overlay, and does
        /// nothing if either view is missing.
        /// </summary>
        static void DismissLoading(View theView)
        {
            var progressIndicator = theView.FindViewById<ProgressBar>(Resource.Id.progressActivityIndicator);
            var progressBackground = theView.FindViewById<LinearLayout>(Resource.Id.progressBackground);

            if (progressIndicator != null && progressBackground != null)
            {
                progressIndicator.Indeterminate = false;

                progressBackground.Visibility = ViewStates.Invisible;
            }
        }
        
        void ContactClicked(object sender, EventArgs e)
        {
            //Start contact activity
            Intent intent = new Intent(this.Activity, typeof(ContactActivity));

            //Remove back button
            intent.PutExtra("canGoBack", false);

            this.StartActivity(intent);
        }

        void PinChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Only an exact length of 5 triggers the unlock; any other length, including 0 after
            // ResetPinNumber, just blanks the message line.
            if (m_enteredPinText.Text.Length == 5)
            {
                // The dialog is indeterminate and not cancelable, so the user cannot dismiss it
                // while Unlock runs.
                ProgressDialog progress = ProgressDialog.Show(Activity, "", "Logging in...", true, false);
                progress.Show();

                // Unlock runs off the UI thread, and its enResult becomes the task result.
                Task.Factory.StartNew(() =>
                {
                    return Backend.SharedBackend.Instance.Unlock(m_enteredPinText.Text);

                }).ContinueWith(task =>
                {
                    // The continuation runs on a pool thread, so all view work is posted back to
                    // the UI thread.
                    Activity.RunOnUiThread(() =>
                    {
                        progress.Dismiss();

                        if (task.Result == enResult.Success)
                        {
                            //Start Main Activity
                            Intent intent = new Intent(this.Activity, typeof(MainActivity));
                            // NewTask with ClearTask empties the back stack, so Back from
                            // MainActivity does not return to the lock screen.
                            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                            intent.PutExtra("destination", m_destination);
                            this.StartActivity(intent);
                        }
                        else if (task.Result == enResult.UnauthorizedIncorrectPinCode)
                        {
                            //Incorrect Password
                            ResetPinNumber();
                            // This must come after ResetPinNumber, because clearing the text
                            // raises PinChanged, which blanks the label; in the reverse order the
                            // message would be erased at once.
                            m_labelMessage.Text = "Incorrect PIN entered, Please try again";

                            Animation errorAnim = AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.shake);
                            // Shakes the row of PIN dots.
                            m_view.FindViewById<LinearLayout>(Resource.Id.layoutPINImages).StartAnimation(errorAnim);
                        }
                        else
                        {
                            ResetPinNumber();

                            //Generic warning
                            Android.Support.V7.App.AlertDialog dlg = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                            // The helper may return no dialog for some results, so the PIN is
                            // cleared without any message in that case.
                            if (dlg != null)
                            {
                                dlg.Show();
                            }
                        }
                    });

                });
            }
            else
            {
                m_labelMessage.Text = "";
            }
        }

        /// <summary>
        /// Every key is routed to KeyboardClick, which decides what a tap does from the button's
        /// Tag string.
        /// </summary>
        void InitializeKeyboard()
        {

            m_view.FindViewById<Button>(Resource.Id.button_0).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_1).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_2).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_3).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_4).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_5).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_6).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_7).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_8).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_9).Click += KeyboardClick;

            m_view.FindViewById<TextView>(Resource.Id.label_logout).Click += LogoutClick;

            var buttonCancel = m_view.FindViewById<Button>(Resource.Id.button_cancel);
            buttonCancel.Click += KeyboardClick;
            buttonCancel.Enabled = true;
            buttonCancel.Alpha = 1f;
            buttonCancel.Text = "Forgot";
            // Relabels the cancel key as "Forgot" and gives it the "forgot" tag, so KeyboardClick
            // opens ForgotActivity for it.
            buttonCancel.Tag = (Java.Lang.Object)"forgot";

            m_view.FindViewById<ImageButton>(Resource.Id.button_closeCancel).Click += KeyboardClick;
            m_view.FindViewById<Button>(Resource.Id.button_addTimeline).Click += KeyboardClick;
        }

        void LogoutClick(object sender, EventArgs e)
        {
            // Logout runs on a background task while this non-cancelable dialog is shown.
            ProgressDialog progress = ProgressDialog.Show(Activity, "", "Logging out...", true, false);
            progress.Show();

            Task.Factory.StartNew(() =>
            {
                return Backend.SharedBackend.Instance.Logout();

            }).ContinueWith(task =>
            {
                progress.Dismiss();

                if (task.Result == enResult.Success)
                {
                    // After a successful logout, the stored login status is set to false with
                    // empty strings. LoginActivity then starts on a cleared task, and this
                    // activity finishes.
                    HelperMethods.SetLoginStatusInPreferences(Activity, LOGIN_PREFS, false, "", "");
                    Intent intent = new Intent(this.Activity, typeof(LoginActivity));
                    intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    Activity.StartActivity(intent);
                    Activity.Finish();
                }
                else
                {
                    // Only the error dialog is posted to the UI thread.
                    Activity.RunOnUiThread(() =>
                    {
                        Android.Support.V7.App.AlertDialog dlg = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                        if (dlg != null)
                        {
                            dlg.Show();
                        }
                    });
                }
            });
        }

        void IncreasePinNumber()
        {
            // Capped at five dots. For example, a count of 2 becomes 3 and darkens pin3; a tag
            // that is not found is skipped.
            if (m_numberOfPIN < 5)
            {
                m_numberOfPIN++;

                var dot = m_view.FindViewWithTag("pin" + m_numberOfPIN.ToString()) as ImageView;
                dot?.SetBackgroundResource(Resource.Drawable.circle_dark);
            }
        }

        /// <summary>
        /// Finds the dots by resource id rather than by tag. It zeroes the count and then clears
        /// the text, which raises PinChanged with length 0.
        /// </summary>
        void ResetPinNumber()
        {
            m_view.FindViewById<ImageView>(Resource.Id.image_pin1).SetBackgroundResource(Resource.Drawable.circle_grey);
            m_view.FindViewById<ImageView>(Resource.Id.image_pin2).SetBackgroundResource(Resource.Drawable.circle_grey);
            m_view.FindViewById<ImageView>(Resource.Id.image_pin3).SetBackgroundResource(Resource.Drawable.circle_grey);
            m_view.FindViewById<ImageView>(Resource.Id.image_pin4).SetBackgroundResource(Resource.Drawable.circle_grey);
            m_view.FindViewById<ImageView>(Resource.Id.image_pin5).SetBackgroundResource(Resource.Drawable.circle_grey);
            m_numberOfPIN = 0;
            m_enteredPinText.Text = "";
        }

        void DecreasePinNumber()
        {
            // Greys the current last dot before decrementing; for example, a count of 3 greys pin3
            // and becomes 2.
            if (m_numberOfPIN > 0)
            {
                var dot = m_view.FindViewWithTag("pin" + m_numberOfPIN.ToString()) as ImageView;
                dot?.SetBackgroundResource(Resource.Drawable.circle_grey);
                m_numberOfPIN--;
            }
        }

        void KeyboardClick(object sender, EventArgs e)
        {

            string tag = ((View)sender).Tag.ToString();

            switch (tag)
            {
                case "del":
                    // The guard checks the text length rather than the dot count, so an empty PIN
                    // ignores delete.
                    if (m_enteredPinText.Text.Length > 0)
                    {
                        DecreasePinNumber();
                        // Drops the last entered character to match the dot just greyed.
                        m_enteredPinText.Text = m_enteredPinText.Text.Substring(0, m_enteredPinText.Text.Length - 1);
                    }
                    break;
                case "forgot":
                    //Start forgot activity
                    Intent intent = new Intent(this.Activity, typeof(ForgotActivity));
                    this.StartActivity(intent);
                    break;
                // Cancel is accepted but changes nothing.
                case "cancel":
                    break;
                default:
                    // The dot is darkened before the text grows, so when the fifth character
                    // raises PinChanged, all five dots already show.
                    IncreasePinNumber();
                    m_enteredPinText.Text += tag;
                    break;
            }

        }

    }
}

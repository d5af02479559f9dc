/*
 * Runs the email and password sign-in form. LoginClicked hides the keyboard, shows a progress
 * dialog and calls the backend login on a pool task, then returns to the UI thread to choose the
 * next step. If the signed-in user has no PIN, the next step is PIN setup; otherwise the session
 * is saved in the login_prefs preferences and the main activity starts as a fresh task. Text typed
 * into both fields is kept across recreation through the saved-state bundle.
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
using Android.Views.InputMethods;
using Android.Widget;

using LANVINOR.Mobile.DataTypes;

using LANVINOR.Backend;

using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using LANVINOR.Mobile.Droid.Activities;

using Android.Text;

namespace LANVINOR.Mobile.Droid.Fragments.Login
{
    public class LoginMain : Fragment
    {
        View m_view;

        EditText m_editTextEmail;
        EditText m_editTextPassword;

        /// <summary>
        /// Back-stack tag given to the PIN setup fragment when LoginClicked replaces this one.
        /// </summary>
        const string TAG_LOGIN_PINCREATE = "login_pinCreate";
        const string TAG_LOGIN_PINCREATEINTRO = "login_pinCreateIntro";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            
        }

        /// <summary>
        /// Stores both field texts under the keys email and password; the null check skips this
        /// when state is saved before OnCreateView has linked the fields.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            if (m_editTextEmail != null && m_editTextPassword != null)
            {
                outState.PutString("email", m_editTextEmail.Text);
                outState.PutString("password", m_editTextPassword.Text);
            }

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Puts the saved texts back; OnCreateView runs before this callback in the fragment
        /// lifecycle, so on recreation the fields are already linked.
        /// </summary>
        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            if (savedInstanceState != null && m_editTextEmail != null && m_editTextPassword != null)
            {
                m_editTextEmail.Text = savedInstanceState.GetString("email");
                m_editTextPassword.Text = savedInstanceState.GetString("password");
            }

            base.OnViewStateRestored(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.frag_login_main, container, false);

            // Button Click Events
            m_view.FindViewById<Button>(Resource.Id.buttonLogin).Click += LoginClicked;
            m_view.FindViewById<TextView>(Resource.Id.loginForgot).Click += Forgot;
            m_view.FindViewById<TextView>(Resource.Id.loginContact).Click += ContactClicked;
            
            m_view.FindViewById<ImageView>(Resource.Id.loginLogo).SetImageResource(Resource.Drawable.GreyLogo);

            // Link Globals
            m_editTextEmail = m_view.FindViewById<EditText>(Resource.Id.textEnterEmail);
            m_editTextPassword = m_view.FindViewById<EditText>(Resource.Id.textEnterPassword);

            return m_view;
        }

        private void ContactClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(Activity, typeof(ContactActivity));
            intent.PutExtra("canGoBack", false);
            StartActivity(intent);
        }

        private void Forgot(object sender, EventArgs e)
        {
            StartActivity(new Intent(Activity, typeof(ForgotActivity)));
        }

        /// <summary>
        /// The field values are read inside the pool task, so the values sent are those present
        /// when the task runs. The result picks one of three outcomes: success, a fixed message for
        /// the wrong-credentials result, or the shared error dialog helper for any other result.
        /// </summary>
        private void LoginClicked(object sender, EventArgs e)
        {
            // Hide keyboard
            View v = Activity.CurrentFocus;
            if (v != null)
            {
                InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(v.WindowToken, 0);
            }

            // Show Loading Dialog
            ProgressDialog dialog = ProgressDialog.Show(Activity, "", "Logging in...", true);
            dialog.Show();

            // Run Code on new thread
            Task.Factory.StartNew(() =>
            {
                // Attempt to login
                enResult result = SharedBackend.Instance.LoginUser(m_view.FindViewById<EditText>(Resource.Id.textEnterEmail).Text, m_view.FindViewById<EditText>(Resource.Id.textEnterPassword).Text);

                return result;
            }).ContinueWith(task =>
            {
                Activity.RunOnUiThread(() =>
                {
                    // Dismiss dialog
                    dialog.Dismiss();

                    // Check for success
                    if (task.Result == enResult.Success)
                    {
                        // Check if PIN is enabled
                        if ((Controller.User != null) && (!Controller.User.HasPinCode))
                        {
                            // Create Next Fragment
                            Fragment fragment = new LoginPinCreateIntro();

                            // Commit the transaction
                            Activity.FragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.enter, Resource.Animation.exit).Replace(Resource.Id.frameLayoutMain, fragment, TAG_LOGIN_PINCREATE).AddToBackStack(null).Commit();
                            ((LoginActivity)Activity).CurrentFrag = fragment;
                        }
                        else
                        {
                            // Save login details
                            HelperMethods.SetLoginStatusInPreferences(Activity, "login_prefs", true, Controller.SessionID, Controller.UserID);

                            // Go to home page
                            Intent intent = new Intent(Activity, typeof(MainActivity));
                            // NewTask with ClearTask drops the login screens from the task, so
                            // Back from the home screen does not return here.
                            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                            StartActivity(intent);
                        }
                    }
                    else if (task.Result == enResult.UnauthorizedIncorrectLogin)
                    {
                        // Username password combination is incorrect
                        Android.Support.V7.App.AlertDialog.Builder adb = new Android.Support.V7.App.AlertDialog.Builder(Activity);
                        adb.SetMessage("Your Email Address or Password was incorrect.");
                        adb.SetPositiveButton("Ok", (s, arg) => { });
                        adb.Create().Show();
                    }
                    else
                    {
                        // Create error dialog
                        Android.Support.V7.App.AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);

                        // Only shown when the helper returns a dialog for this result.
                        if (alert != null)
                        {
                            alert.Show();
                        }
                    }
                });
            });
        }
    }
}

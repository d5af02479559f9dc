/*
 * Launch screen that restores a saved login session before handing off to LoginActivity. A
 * background task reads the stored user and session IDs from private preferences and passes them
 * to Controller.Initialize, and only after that task ends does a continuation start LoginActivity,
 * forwarding the timedOut flag.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Threading.Tasks;
using Android.Preferences;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Backend;

namespace LANVINOR.Mobile.Droid
{
    /// <summary>
    /// NoHistory removes this activity from the back stack once it is left, so Back from
    /// LoginActivity does not return here.
    /// </summary>
    [Activity(Label = "LANVINOR Gen 3", MainLauncher = true, Icon = "@drawable/ic_launcher", Theme = "@style/SplashTheme", NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Continue only schedules work and returns, so OnCreate finishes before initialization
            // completes.
            Continue();
            System.Console.WriteLine("End of OnCreate");
        }

        /// <summary>
        /// On a different thread, retrieve session info from UserPrefs and initialize the Controller with it. Once done, start LoginActivity.
        /// </summary>
        private void Continue()
        {
            //Get login credentials from UserPrefs.
            Task.Factory.StartNew(() =>
            {
                var prefs = GetSharedPreferences("login_prefs", FileCreationMode.Private);
                // Both lookups yield null when no session was saved, and those nulls go straight
                // to Initialize.
                var sessionID = prefs.GetString("sessionID", null);
                var userID = prefs.GetString("userID", null);
                Controller.Initialize(userID, sessionID, enPlatform.Android);          
            }).ContinueWith(task => 
            { 
                // A plain ContinueWith runs even if the task faulted, and it runs on a thread-pool
                // thread.
                var intent = new Intent(this, typeof(LoginActivity));
                // Passes on the timedOut extra from the intent that launched this activity,
                // defaulting to false when absent.
                intent.PutExtra("timedOut", Intent.GetBooleanExtra("timedOut", false));             
                StartActivity(intent);
            });
        }
    }
}

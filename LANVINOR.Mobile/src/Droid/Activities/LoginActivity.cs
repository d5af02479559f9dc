using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using LANVINOR.Mobile.Droid.Fragments.Login;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// Hosts the login fragments in frameLayoutMain: the lock screen when a login is saved, else
    /// the login form. The fragments that follow set CurrentFrag.
    /// </summary>
    [Activity(Label = "LANVINOR Gen 3", Theme = "@style/AppTheme")]
    public class LoginActivity : AppCompatActivity
    {
        public Fragment CurrentFrag { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_login);

            // HelperMethods.SetLoginStatusInPreferences writes this flag under "login_prefs".
            var prefs = GetSharedPreferences("login_prefs", FileCreationMode.Private);
            CurrentFrag = prefs.GetBoolean("isLoggedIn", false) ? new LoginLockScreen() : (Fragment)new LoginMain();

            // Platform FragmentManager, as the login fragments are Android.App fragments.
            FragmentManager.BeginTransaction()
                .Replace(Resource.Id.frameLayoutMain, CurrentFrag)
                .Commit();
        }
    }
}

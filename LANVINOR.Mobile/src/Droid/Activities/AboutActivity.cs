/*
 * Hosts the about screen: on each resume it checks the shared backend session for a timeout and,
 * if timed out, restarts at the splash screen; otherwise it shows a toolbar with an up button and
 * places an AboutFragment in the content frame. The up button closes the activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using LANVINOR.Backend;
using LANVINOR.Mobile.DataTypes;
using LANVINOR.Mobile.Droid.Fragments.About;
using LANVINOR.Mobile.Droid.Fragments.Home;

namespace LANVINOR.Mobile.Droid.Activities
{
    [Activity(Label = "About", Theme = "@style/AppTheme")]
    public class AboutActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            // On timeout the splash screen is started with a timedOut extra set to true, and
            // ClearTask with NewTask empties the back stack so the user cannot come back here;
            // Finish then closes this activity as well.
            if(SharedBackend.Instance.HasTimedOut())
            {
                Intent intent = new Intent(this, typeof(SplashActivity));
                intent.PutExtra("timedOut", true);
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);

                Finish();
            }

            base.OnResume();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.settingsActivity);

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.SetTitleTextAppearance(this, Resource.Style.ToolbarTexTAppearance);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            FragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragmentContent, new AboutFragment())
                .Commit();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}

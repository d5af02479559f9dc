/*
 * Shows a real view full screen. OnCreate sets the title from its extra and passes the
 * "realViewURL" and "realViewWidth" extras to a RealViewGeneralFullscreen tagged "realview".
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// A real view full screen.
    /// </summary>
    [Activity(Label = "Real View", Theme = "@style/AppTheme")]
    public class RealViewGeneralActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_fullscreen);
            Title = Intent.Extras.GetString("title");

            // The width is read as an int; a missing key yields 0.
            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragment_container, new RealViewGeneralFullscreen(Intent.Extras.GetString("realViewURL"), Intent.Extras.GetInt("realViewWidth")), "realview")
                .Commit();
        }
    }
}

using Android.App;
using Android.OS;
using Android.Support.V7.App;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// A Dahua camera's video full screen.
    /// </summary>
    [Activity(Label = "Camera", Theme = "@style/AppTheme")]
    public class DahuaFixedCameraActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The toolbar is the action bar that a tap on the video hides and shows.
            SetContentView(Resource.Layout.activity_site);
            SetSupportActionBar(FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar));
            Title = Intent.Extras.GetString("title");

            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragment_container, new DahuaFixedCameraFullscreen(Intent.Extras.GetString("dahuaURL"), Intent.Extras.GetFloat("aspectRatio")), "camera")
                .Commit();
        }
    }
}

/*
 * Shows a Ubiquiti camera's snapshots full screen. OnCreate passes only the "imageURL" extra to a
 * UbiquitiCameraView tagged "camera" and sets no title.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// A Ubiquiti camera's snapshots full screen.
    /// </summary>
    [Activity(Label = "Camera", Theme = "@style/AppTheme")]
    public class UbiquitiCameraActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_fullscreen);

            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragment_container, new UbiquitiCameraView(Intent.Extras.GetString("imageURL")), "camera")
                .Commit();
        }
    }
}

/*
 * Shows a camera web page full-screen in a WebView on a black background, with JavaScript and
 * pinch zoom turned on. Each time a touch on the page ends, the host activity's action bar is
 * toggled between hidden and shown. The URL and aspect ratio come from the two-argument
 * constructor. They are written to the saved-instance bundle, so a recreated fragment reads them
 * back in OnCreateView before the page loads.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Webkit;

namespace LANVINOR.Mobile.Droid.Fragments.Sites
{
    public class DahuaFixedCameraFullscreen : Fragment
    {
        private string dahuaURL;
        private float aspectRatio;
        private View view;
        private WebView WebView;

        private bool hide = true;
        /// <summary>
        /// Android uses this parameterless constructor when it recreates the fragment, so the
        /// fields stay unset until OnCreateView reads them from the saved bundle.
        /// </summary>
        public DahuaFixedCameraFullscreen() { }

        public DahuaFixedCameraFullscreen(string url, float aspectRatio)
        {
            this.aspectRatio = aspectRatio;
            this.dahuaURL = url;
        }
        
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // These keys must match the ones read back in OnCreateView.
            outState.PutFloat("aspectRatio", aspectRatio);
            outState.PutString("URL", dahuaURL);
        }
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_dahua_camera_fullscreen, container, false);
            // On first creation the bundle is null and the constructor values stand; after
            // recreation the saved values replace them.
            if (savedInstanceState != null)
            {
                dahuaURL = savedInstanceState.GetString("URL");
                aspectRatio = savedInstanceState.GetFloat("aspectRatio");
            }
            
            WebView = view.FindViewById<WebView>(Resource.Id.webView);
            WebView.Touch += WebView_Touch;

            // With both settings on, the page opens zoomed out to fit the screen width.
            WebView.Settings.LoadWithOverviewMode = true;
            WebView.Settings.UseWideViewPort = true;

            WebView.Settings.BuiltInZoomControls = true;
            // Pinch zoom stays available while the on-screen zoom buttons are hidden.
            WebView.Settings.DisplayZoomControls = false;
            WebView.Settings.JavaScriptEnabled = true;
            WebView.LoadUrl(dahuaURL);
            WebView.SetBackgroundColor(Color.Black);

            return view;
        }

        private void WebView_Touch(object sender, View.TouchEventArgs e)
        {
            //hides the action bar 


            if (e.Event.Action == MotionEventActions.Up)
            {
                // Because hide starts true, the first tap hides the bar and the next one shows it
                // again.
                if (hide)
                {
                    ((AppCompatActivity)Activity).SupportActionBar.Hide();
                } else {
                    ((AppCompatActivity)Activity).SupportActionBar.Show();
                }
                hide = !hide;
                // Only the release is consumed; down and move events go on to the WebView so
                // scrolling and zooming still work.
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

    }
}

/*
 * Shows a web page full screen in a web view, and after each page finishes loading, sets the
 * page's CSS zoom so a page of the given width fits the screen width. OnCreateView builds the web
 * view and its client from the URL and width, which survive recreation through the saved state.
 * The client hides the loading overlay after applying the zoom.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace LANVINOR.Mobile.Droid.Fragments.Sites
{
    public class RealViewGeneralFullscreen : Android.Support.V4.App.Fragment
    {
        private string realViewURL;
        private int realViewWidth;

        private View view;
        private WebView WebView;
        private ProgressBar ProgressBar;
        private LinearLayout progressBackground;

        public RealViewGeneralFullscreen() { } // empty constructor crashed trhough device rotation and gave sup exception if omitted

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        /// <summary>
        /// Arguments are kept only in fields; after recreation they come back from the saved state
        /// read in OnCreateView.
        /// </summary>
        public RealViewGeneralFullscreen(string url, int realViewWidth)
        {
            realViewURL = url;
            this.realViewWidth = realViewWidth;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString("URL", realViewURL);
            outState.PutInt("width", realViewWidth);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_webview_general_fullscreen, container, false);

            if(savedInstanceState != null)
            {
                realViewURL = savedInstanceState.GetString("URL");
                realViewWidth = savedInstanceState.GetInt("width");
            }

            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            progressBackground = view.FindViewById<LinearLayout>(Resource.Id.progressBackground);
            // The overlay stays up until the client's OnPageFinished hides it.
            progressBackground.Visibility = ViewStates.Visible;

            WebView = view.FindViewById<WebView>(Resource.Id.webview);

            float widthPixels = Activity.Resources.DisplayMetrics.WidthPixels;

            WebView.Settings.BuiltInZoomControls = true;
            WebView.Settings.DisplayZoomControls = false;
            WebView.Settings.JavaScriptEnabled = true;

            // Every load is fetched again rather than served from the cache.
            WebView.Settings.CacheMode = CacheModes.NoCache;
            // Wide viewport and overview mode lay the page out at its own width and then zoom out
            // to fit.
            WebView.Settings.LoadWithOverviewMode = true;
            WebView.Settings.UseWideViewPort = true;

            progressBackground.BringToFront();

            // Starting zoom = width in pixels / scaled density / page width, so 1080 / 3 / 360 =
            // 1.0. The client also gets the raw width and the page width, so it can recompute the
            // zoom from a scale reported later.
            WebView.SetWebViewClient(new CustomWebViewClient(widthPixels/Activity.Resources.DisplayMetrics.ScaledDensity / realViewWidth,
                    progressBackground,widthPixels,(float)realViewWidth,Activity.Resources.DisplayMetrics));

            WebView.LoadUrl(realViewURL);

            WebView.SetBackgroundColor(Color.ParseColor("#FAFAFA"));
            var layout = WebView.LayoutParameters as FrameLayout.LayoutParams;
            // The web view fills its parent's height.
            layout.Height = ViewGroup.LayoutParams.MatchParent;
            WebView.LayoutParameters = layout;
            WebView.RequestLayout();

            return view;
        }

        public class CustomWebViewClient : WebViewClient
        {
            /// <summary>
            /// Zoom used when no scale change has been reported.
            /// </summary>
            private float scale;
            private LinearLayout loading;
            private float x;
            private float y;
            private DisplayMetrics metrics;
            /// <summary>
            /// Last scale reported by the web view; it stays 0 until OnScaleChanged runs.
            /// </summary>
            private float latestScale;

            public CustomWebViewClient(float scale, LinearLayout loading, float x, float y, DisplayMetrics displayMetrics)
            {
                metrics = displayMetrics;

                this.x = x;
                this.y = y;
                this.scale = scale;
                this.loading = loading;
            }

            public override void OnScaleChanged(WebView view, float oldScale, float newScale)
            {
                base.OnScaleChanged(view, oldScale, newScale);
                latestScale = newScale;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // The lowest font limits keep the web view from enlarging small text against the
                // zoom set next.
                view.Settings.MinimumFontSize = 1;
                view.Settings.MinimumLogicalFontSize = 1;

                // Zoom = display width / current scale / page width; e.g. 1080 / 2.0 / 540 = 1.0.
                // If no scale change was reported, latestScale is 0 and the passed-in scale is the
                // zoom.
                float dynamic = latestScale == 0 ? scale : (x / latestScale / y);
                // Formatted with the invariant culture, so the script gets a dot as decimal
                // separator in every locale.
                view.LoadUrl("javascript:document.body.style.zoom = " + dynamic.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
                                
                loading.Visibility = ViewStates.Gone;
            }
        }
    }
}

/*
 * Shows one quick graph full screen. The title, siteID and graphID come from extras, and the
 * site's quick-graph settings are fetched on a worker thread. The QuickGraphFullscreen fragment is
 * added only after the settings are stored in WebQuickGraphSettings, so the fragment finds them
 * when its view is made.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects.WebQuickGraphs;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// A quick graph full screen. The site's quick-graph settings are loaded first, because
    /// QuickGraphFullscreen looks its graph up in them when its view is made.
    /// </summary>
    [Activity(Label = "Quick Graph", Theme = "@style/AppTheme")]
    public class QuickGraphFullscreenActivity : AppCompatActivity
    {
        /// <summary>
        /// Stays null until the background load finishes.
        /// </summary>
        public Dictionary<int, WebQuickGraphSettings> WebQuickGraphSettings { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_fullscreen);
            string title = Intent.Extras.GetString("title");
            int siteID = Intent.Extras.GetInt("siteID");
            int graphID = Intent.Extras.GetInt("graphID");
            Title = title;

            // A local variable is used because an out argument inside the lambda cannot target the
            // property; the worker thread fills it in.
            Dictionary<int, WebQuickGraphSettings> settings = null;
            // ContinueWith runs whatever way the call ended, and RunOnUiThread moves the fragment
            // work onto the UI thread.
            Task.Factory.StartNew(() => Controller.GetWebQuickGraphSettings(siteID, out settings)).ContinueWith(task => RunOnUiThread(() =>
            {
                WebQuickGraphSettings = settings;
                // Committing after the assignment is what guarantees the fragment sees the
                // settings.
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.fragment_container, new QuickGraphFullscreen(title, graphID, siteID), "graph")
                    .Commit();
            }));
        }
    }
}

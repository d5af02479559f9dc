/*
 * Shows one report document inside a WebView, using the embedded Google Docs viewer, with a
 * progress bar and an optional action button. The caller must assign ReportContainer before the
 * view is created, because OnCreateView reads it once to pick the button state and the URL. If
 * ReportContainer is null, the button is hidden and nothing loads. ChromeClient forwards the
 * page's load progress to the progress bar. Tapping the button opens a confirmation dialog that
 * depends on the report's type.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using LANVINOR.Mobile.DataTypes;

namespace LANVINOR.Mobile.Droid.Fragments.Reports
{
    public class ReportView : Android.Support.V4.App.Fragment
    {
        View view;
        /// <summary>
        /// Set by the host before OnCreateView runs. Read there, and again in ReportAction_Click.
        /// </summary>
        public ReportContainer ReportContainer;

        WebView webView;
        ProgressBar progress;
        FloatingActionButton fab;


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.reports_view, container, false);

            webView = view.FindViewById<WebView>(Resource.Id.webView);
            progress = view.FindViewById<ProgressBar>(Resource.Id.progress);
            fab = view.FindViewById<FloatingActionButton>(Resource.Id.fab);

            // A ReportType.Type of -1 means no action button. The click handler is attached only
            // in this branch, so ReportAction_Click never runs with a null ReportContainer.
            if (ReportContainer != null && ReportContainer.ReportType.Type != -1)
            {
                fab.Show();
                fab.Click += ReportAction_Click;
            }
            else
                fab.Hide(); //Make sure to hide the FAB

            // With no container, the WebView stays blank and the progress bar is never updated.
            if (ReportContainer != null)
            {
                Uri uri = new Uri(ReportContainer.Report.StreamUrl);
                webView.Settings.AllowFileAccess = false;
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.BuiltInZoomControls = false;
                webView.Settings.SetPluginState(WebSettings.PluginState.On);
                // The progress bar is only driven by this client's progress callbacks.
                webView.SetWebChromeClient(new ChromeClient(progress));
                // Setting a plain WebViewClient keeps links loading inside this WebView instead of
                // handing them to an external browser.
                webView.SetWebViewClient(new WebViewClient());
                // The report URL is escaped because it is passed as a query parameter. For
                // example, "a?b=1&c=2" becomes "a%3Fb%3D1%26c%3D2", so its own ? and & cannot
                // split the viewer's query string.
                webView.LoadUrl($"https://docs.google.com/gview?embedded=true&url=" + Uri.EscapeDataString(ReportContainer.Report.StreamUrl));
            }

            return view;
        }

        void ReportAction_Click(object sender, EventArgs e)
        {
            // A NOT_APPROVED report gets the approval confirmation. Every other type gets the
            // generic dialog.
            switch (ReportContainer.ReportType.Type)
            {
                case (int)PublicEnums.ReportStatus.NOT_APPROVED: //Ready To Approve Means the Approve FAB Action Button should be shown
                    var builderApprove = new Android.Support.V7.App.AlertDialog.Builder(Activity);
                    builderApprove.SetTitle("Confirmation");
                    builderApprove.SetMessage("Are you sure wish to Approve this Report?");
                    builderApprove.SetPositiveButton("Yes", (s, ee) => { });
                    builderApprove.SetNegativeButton("No", (s, ee) => { /*Do Nothing*/ });
                    builderApprove.Create().Show();
                    break;

                default:
                    var builderReject = new Android.Support.V7.App.AlertDialog.Builder(Activity);
                    builderReject.SetTitle("Confirmation");
                    builderReject.SetMessage($"This is some other action for this report");
                    builderReject.SetPositiveButton("Yes", (s, ee) => { });
                    builderReject.SetNegativeButton("No", (s, ee) => { /*Do Nothing*/ });
                    builderReject.Create().Show();
                    break;
            }
        }

        /// <summary>
        /// Connects the WebView's load progress to the ProgressBar passed in.
        /// </summary>
        class ChromeClient : WebChromeClient
        {
            ProgressBar bar;
            public ChromeClient(ProgressBar bar)
            {
                this.bar = bar;
            }

            public override void OnProgressChanged(WebView view, int newProgress)
            {
                base.OnProgressChanged(view, newProgress);
                // The bar is shown while loading and removed at completion. For example, 40 shows
                // the bar at 40, and 100 hides it.
                if (newProgress < 100)
                    bar.Visibility = ViewStates.Visible;
                else
                    bar.Visibility = ViewStates.Gone;

                bar.Progress = newProgress;
            }
        }
    }
}

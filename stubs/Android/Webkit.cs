// Stand-in for the Android platform (cannot run here): a WebView that records the URL it is given
// and reports the page finished. It fetches and renders nothing.
using Android.Content;
using Android.Util;

namespace Android.Webkit
{
    public enum CacheModes { Default = -1, NoCache = 2 }

    public class WebSettings : Java.Lang.Object
    {
        public enum PluginState { On, OnDemand, Off }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public CacheModes CacheMode { get; set; }
        public int MinimumFontSize { get; set; }
        public int MinimumLogicalFontSize { get; set; }
        public void SetPluginState(PluginState state) { }
    }

    public class WebView : global::Android.Views.ViewGroup
    {
        WebViewClient client;
        WebChromeClient chrome;
        public WebView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public WebSettings Settings { get; } = new WebSettings();
        /// <summary>The URL last loaded, for the phone's screen.</summary>
        internal string Url;
        /// <summary>The script last run on the page, for the phone's screen.</summary>
        internal string Script;
        public void SetWebViewClient(WebViewClient c) => client = c;
        public void SetWebChromeClient(WebChromeClient c) => chrome = c;

        /// <summary>Records the URL; the page "finishes" on the next UI turn. A javascript: URL runs
        /// script on the page loaded, which stays.</summary>
        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:")) { Script = url.Substring("javascript:".Length); return; }
            Url = url;
            Script = null;
            Runtime.Device.Ui.Post(() =>
            {
                chrome?.OnProgressChanged(this, 100);
                client?.OnPageFinished(this, url);
            });
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnScaleChanged(WebView view, float oldScale, float newScale) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }
}

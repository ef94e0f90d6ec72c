// Stand-in for Android.Webkit: a WebView that keeps its page and settings; no script engine, no rendering.
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class ConsoleMessage
    {
        readonly string _message;

        public ConsoleMessage(string message) { _message = message; }

        public string Message() { return _message; }
    }

    public class WebChromeClient
    {
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) { return false; }
    }

    public class WebView : View
    {
        internal string Html, BaseUrl, Url, LastScript;
        internal int? Matches;
        internal WebViewClient Client;
        internal WebChromeClient ChromeClient;

        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public ScrollbarStyles ScrollBarStyle { get; set; }

        public static void SetWebContentsDebuggingEnabled(bool enabled) { }

        public void SetWebViewClient(WebViewClient client) { Client = client; }
        public void SetWebChromeClient(WebChromeClient client) { ChromeClient = client; }
        public void OnPause() { }
        public void OnResume() { }
        public void SaveState(Bundle outState) { }
        public void RestoreState(Bundle inState) { }
        public void ClearCache(bool includeDiskFiles) { }
        public void ClearMatches() { Matches = null; }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Html = data;
            BaseUrl = Url = baseUrl;
            LastScript = null;
            Device.Post(() => Client?.OnPageFinished(this, baseUrl));
        }

        public void LoadUrl(string url)
        {
            // A javascript: URL is only recorded here and never run, unlike Android, which
            // evaluates it in the page.
            if (url.StartsWith("javascript:"))
            {
                LastScript = url;
                return;
            }
            Html = null;
            Url = url;
        }

        /// <summary>
        /// Matches are counted at once here and no find listener is called, unlike Android, which
        /// searches asynchronously and reports through a listener.
        /// </summary>
        public void FindAllAsync(string find)
        {
            Matches = string.IsNullOrEmpty(find) ? 0 : Regex.Matches(Text, Regex.Escape(find), RegexOptions.IgnoreCase).Count;
        }

        internal string Text => Regex.Replace(Html ?? "", "<[^>]*>", " ");

        // A tapped link, resolved against the base URL as the page would.
        internal void Tap(string href)
        {
            var url = href.StartsWith("//") ? "file:" + href
                : href.StartsWith("/") ? "file://" + href
                : href.Contains(":") ? href : BaseUrl + href;
            if (Client == null || !Client.ShouldOverrideUrlLoading(this, url))
                LoadUrl(url);
        }
    }
}

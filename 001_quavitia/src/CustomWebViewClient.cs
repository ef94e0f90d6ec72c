/*
 * Routes link taps inside a WebView. Local page links open a PageActivity or the image viewer,
 * encoded fragment links scroll the hosting PageFragment, and anything else opens in an external
 * viewer via ACTION_VIEW. After each page load it asks the fragment to scroll with a null anchor.
 */
using Android.Webkit;
using Android.Content;
using Network = Android.Net;


namespace Com.QuaviTia
{
    public class CustomWebViewClient : WebViewClient
    {
        readonly Context _context;
        readonly PageFragment _pageFragment;
        readonly string _pageTitle;

        public CustomWebViewClient(Context context, string pageTitle, PageFragment pageFragment = null)
        {
            _context = context;
            _pageFragment = pageFragment;
            _pageTitle = pageTitle;
        }

        /// <summary>
        /// Returning true tells the WebView the tap was handled here, so it does not load the URL
        /// itself. Returning false, when there is no context or an anchor link has no fragment,
        /// lets the WebView load it normally.
        /// </summary>
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            if (_context == null)
            {
                return false;
            }

            if (url.Contains("file:///"))
            {
                var page = url.Replace("file:///", string.Empty);

                if (page.ToLower().Contains("file:"))
                {
                    CommonPCL.Logger.Info("CustomWebViewClient => Launching image gallery for page: " + url);

                    var intent = new Intent(_context, typeof(ImageViewerActivity));
                    intent.PutExtra("pageTitle", _pageTitle);
                    intent.PutExtra("imageName", page);
                    _context.StartActivity(intent);
                }
                else
                {
                    CommonPCL.Logger.Info("CustomWebViewClient => Parsing local page: " + url);

                    var pageUrl = CommonPCL.APIHelper.GetPageUrl(Library.Configuration.GetGame(), page);
                    var intent = new Intent(_context, typeof(PageActivity));
                    intent.PutExtra("pageUrl", pageUrl);
                    _context.StartActivity(intent);
                }
            }
            else if (url.Contains("file://%23"))
            {
                if (_pageFragment == null)
                {
                    return false;
                }

                var anchor = url.Replace("file://%23", string.Empty);
                if (anchor.Contains("/"))
                {
                    anchor = anchor.Replace("/", string.Empty);
                }

                _pageFragment.ScrollToAnchor(anchor);
            }
            else
            {
                CommonPCL.Logger.Info("CustomWebViewClient => Loading external page: " + url);
                var intent = new Intent(Intent.ActionView);
                intent.SetData(Network.Uri.Parse(url));
                _context.StartActivity(intent);
            }

            return true;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);

            if (_pageFragment != null)
            {
                _pageFragment.ScrollToAnchor(null);
            }
        }
    }
}

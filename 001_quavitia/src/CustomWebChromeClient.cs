/*
 * Uses the page's JavaScript console as a channel back to the app. Messages starting with "table:"
 * or "scroll:" become events and are marked handled, and all others get the default handling.
 */
using System;
using Android.Content;
using Android.Webkit;

namespace Com.QuaviTia
{
    public class CustomWebChromeClient : WebChromeClient
    {
        public event EventHandler<string> TableClick;
        public event EventHandler<int> TableOfContentsScroll;

        public CustomWebChromeClient(Context context)
        {
        }

        public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
        {
            string message = consoleMessage.Message();
            if (message.StartsWith("table:"))
            {
                TableClick?.Invoke(this, message.Substring(6));
                return true;
            }
            // "scroll:120" raises TableOfContentsScroll with 120. A non-numeric offset falls
            // through to the base handler.
            if (message.StartsWith("scroll:") && int.TryParse(message.Substring(7), out int offset))
            {
                TableOfContentsScroll?.Invoke(this, offset);
                return true;
            }
            return base.OnConsoleMessage(consoleMessage);
        }
    }
}

/*
 * Turns the ad SDK's AdListener callbacks into C# events, one per callback, so that several
 * handlers can subscribe. Each override raises its event only when a handler is attached, and the
 * load-failure error code is passed through.
 */
using System;
using Android.Gms.Ads;

namespace Com.QuaviTia
{
    public class CustomAdListener : AdListener
    {
        public event Action AdLoaded;
        public event Action AdOpened;
        public event Action AdClosed;
        public event Action AdLeftApp;
        public event Action<int> AdFailed;

        public override void OnAdLoaded() => AdLoaded?.Invoke();
        public override void OnAdOpened() => AdOpened?.Invoke();
        public override void OnAdClosed() => AdClosed?.Invoke();
        public override void OnAdLeftApplication() => AdLeftApp?.Invoke();
        public override void OnAdFailedToLoad(int errorCode) => AdFailed?.Invoke(errorCode);
    }
}

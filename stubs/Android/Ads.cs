// Stand-in for Google Play Services Ads (Android.Gms.Ads, Android.Gms.Ads.DoubleClick): blank ads, no ad network.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public class AdListener
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdOpened() { }
        public virtual void OnAdClosed() { }
        public virtual void OnAdLeftApplication() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
    }
}

namespace Android.Gms.Ads.DoubleClick
{
    public class PublisherAdRequest
    {
        internal readonly List<KeyValuePair<string, string>> Targeting = new List<KeyValuePair<string, string>>();

        internal string Describe() { return string.Join(", ", Targeting.Select(t => t.Key + "=" + t.Value)); }

        public class Builder
        {
            readonly PublisherAdRequest _request = new PublisherAdRequest();

            public Builder AddCustomTargeting(string key, string value)
            {
                _request.Targeting.Add(new KeyValuePair<string, string>(key, value));
                return this;
            }

            public PublisherAdRequest Build() { return _request; }
        }
    }

    // A banner: keeps the request and shows a blank ad of a banner's height (50dp).
    public class PublisherAdView : View
    {
        internal PublisherAdRequest Request;

        public PublisherAdView(Context context) : base(context) { }

        public override int Height => (int)(50 * Resources.DisplayMetrics.Density);

        /// <summary>
        /// Only stores the request; unlike the real view, it fetches no ad and calls no listener.
        /// </summary>
        public void LoadAd(PublisherAdRequest request) { Request = request; }
        public void Pause() { }
        public void Resume() { }
        public void Destroy() { }
    }

    public class PublisherInterstitialAd
    {
        internal PublisherAdRequest Request;

        public PublisherInterstitialAd(Context context) { }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(PublisherAdRequest request)
        {
            Request = request;
            bool online = Device.Network;
            Device.Post(() =>
            {
                IsLoaded = online;
                if (online)
                    AdListener.OnAdLoaded();
                else
                    AdListener.OnAdFailedToLoad(2);
            });
        }

        /// <summary>
        /// Opens even when IsLoaded is false, whereas the real interstitial shows nothing until an
        /// ad has loaded.
        /// </summary>
        public void Show()
        {
            Device.Interstitial = this;
            AdListener.OnAdOpened();
        }

        internal void Close()
        {
            Device.Interstitial = null;
            AdListener.OnAdClosed();
        }
    }
}

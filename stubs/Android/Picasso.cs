// Stand-in for Square.Picasso: loads the bytes of a URL (over the app's HTTP) or of a drawable into an ImageView.
using System.IO;
using System.Net.Http;
using Android.Content;
using Android.Widget;

namespace Square.Picasso
{
    public enum NetworkPolicy { NoCache = 1 }

    public class Picasso
    {
        public static Picasso With(Context context) { return new Picasso(); }

        public RequestCreator Load(string path) { return new RequestCreator(path, null); }
        public RequestCreator Load(int resourceId) { return new RequestCreator(null, Android.Device.ResourceName("Drawable", resourceId)); }
    }

    public class RequestCreator
    {
        readonly string _url, _drawable;

        internal RequestCreator(string url, string drawable)
        {
            _url = url;
            _drawable = drawable;
        }

        public RequestCreator Fit() { return this; }
        public RequestCreator CenterCrop() { return this; }
        public RequestCreator CenterInside() { return this; }
        public RequestCreator NetworkPolicy(NetworkPolicy policy, params NetworkPolicy[] additional) { return this; }

        /// <summary>
        /// Loads synchronously on the calling thread and ignores Fit, CenterCrop, CenterInside and
        /// NetworkPolicy, where Picasso loads in the background and resizes as asked.
        /// </summary>
        public void Into(ImageView target)
        {
            if (_drawable != null)
            {
                target.Source = "@drawable/" + _drawable;
                target.Image = File.ReadAllBytes(Path.Combine(Android.Device.ResourceDir, "drawable", _drawable + ".png"));
                return;
            }
            target.Source = _url;
            try
            {
                using (var client = new HttpClient())
                    target.Image = client.GetByteArrayAsync(_url).Result;
            }
            catch (System.Exception)
            {
                target.Image = null;
            }
        }
    }
}

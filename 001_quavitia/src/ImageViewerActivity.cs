/*
 * Shows one wiki image under the page title passed in the intent. The image name is resolved to a
 * URL on a thread-pool thread, because APIHelper blocks, and Picasso then loads the URL on the UI
 * thread. If no URL is found, the image stays empty.
 */
using System.Threading;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using CommonPCL;
using Square.Picasso;

namespace Com.QuaviTia
{
    [Activity]
    public class ImageViewerActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityImageViewer);

            FindViewById<TextView>(Resource.Id.title).Text = Intent.GetStringExtra("pageTitle");
            var image = FindViewById<ImageView>(Resource.Id.image);
            string imageName = Intent.GetStringExtra("imageName");
            ThreadPool.QueueUserWorkItem(o =>
            {
                if (APIHelper.GetImageUrl(Library.Configuration.GetGame(), imageName, out string imageUrl))
                {
                    RunOnUiThread(() => Picasso.With(this).Load(imageUrl).Into(image));
                }
            });
        }
    }
}

/*
 * An Android home screen that shows a splash image and banner while home page data is pending,
 * then swaps in the header image, regular background and a HomeFragment when the
 * OnHomePageResponseReceived override runs. Views are looked up once in OnCreate and kept in
 * fields, which that override then uses without null checks, so OnCreate must run first. Depending
 * on whether the response succeeded and whether a network is available, the user sees a
 * disconnected placeholder with a retry button, a warning dialog over the content, or just the
 * content.
 */
using System;
using Android.App;
using Android.Support.Design.Widget;
using Android.Widget;
using Square.Picasso;
using Android.Views;
using Android.Content;
using Android.Support.V4.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using CommonPCL;
using Android.Text;

namespace Com.QuaviTia
{
    /// <summary>
    /// SingleTask reuses one instance, and declaring screen size and orientation changes keeps
    /// rotation from recreating the activity, so the fields and _fragment survive a turn of the
    /// device.
    /// </summary>
    [Activity(LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize|global::Android.Content.PM.ConfigChanges.Orientation)]
    public class HomeActivity : NavigationActivity
    {
        View _disconnectedPlaceholder;
        View _contentFrame;
        AppBarLayout _appBar;
        HomeFragment _fragment;
        ImageView _background;
        ImageView _calraliaBanner;
        View _coordinatorLayout;
        View _calraliaBannerBorder;

        protected override int OnSetContentView()
        {
            return Resource.Layout.ActivityHome;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Portrait is forced only when no response is cached yet; it is released to the sensor
            // at the end of OnHomePageResponseReceived.
            if (NavigationActivity.HomePageResponse == null)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            _disconnectedPlaceholder = FindViewById(Resource.Id.disconnectedPlaceholder);
            _contentFrame = FindViewById(Resource.Id.contentFrame);
            _background = FindViewById<ImageView>(Resource.Id.backgroundImage);
            Picasso.With(this)
                .Load(Resource.Drawable.splash)
                .Fit()
                .CenterCrop()
                .Into(_background);
            _calraliaBanner = FindViewById<ImageView>(Resource.Id.calraliaBanner);
            Picasso.With(this)
                .Load(Resource.Drawable.calralia)
                .Fit()
                .CenterInside()
                .Into(_calraliaBanner);
            _calraliaBannerBorder = FindViewById(Resource.Id.calraliaBannerBorder);

            _coordinatorLayout = FindViewById(Resource.Id.coordinatorLayout);
            // Hidden so only the splash and banner show until a response arrives.
            _coordinatorLayout.Visibility = ViewStates.Gone;

            TextView disconnectedTitle = FindViewById<TextView>(Resource.Id.disconnectedTitle);
            disconnectedTitle.Text = "Minecraft Wiki needs an internet connection to get started.";
            Button disconnectedRetry = FindViewById<Button>(Resource.Id.disconnectedRetry);
            // RetryHomePage is the placeholder's only way back to loading the home data.
            disconnectedRetry.Click += (sender, e) => { RetryHomePage(); };
            _appBar = FindViewById<AppBarLayout>(Resource.Id.appBar);
        }

        /// <summary>
        /// Static, so it is set once when the type initializes and is shared by every instance, not
        /// reset per activity.
        /// </summary>
        public static DateTime StartTime = DateTime.Now;

        protected override void OnHomePageResponseReceived(bool success)
        {
            base.OnHomePageResponseReceived(success);

            DisplayHomePage();

            if (SupportActionBar != null)
            {
                SupportActionBar.Title = String.Empty;
            }

            var headerImage = FindViewById<ImageView>(Resource.Id.headerImage);
            bool landImageMode = (Resources.Configuration.Orientation == Orientation.Landscape);
            // Both URLs are null when no response is cached; in landscape the ImageLandURL is
            // used, otherwise ImageURL.
            string imageUrl = landImageMode ? NavigationActivity.HomePageResponse?.ImageLandURL : NavigationActivity.HomePageResponse?.ImageURL;
            // Online, NoCache makes Picasso skip its cache and fetch a fresh header; offline, the
            // default policy lets a cached copy show.
            if (AndroidUtils.IsNetworkAvailable(this))
            {
                Picasso.With(this)
                       .Load(imageUrl)
                       .NetworkPolicy(Square.Picasso.NetworkPolicy.NoCache)
                       .CenterCrop()
                       .Fit()
                       .Into(headerImage);
            }
            else
            {
                Picasso.With(this)
                       .Load(imageUrl)
                       .CenterCrop()
                       .Fit()
                       .Into(headerImage);
            }

            Picasso.With(this)
                       .Load(Resource.Drawable.background)
                       .Fit()
                       .Into(_background);

            _calraliaBanner.Visibility = ViewStates.Gone;
            _calraliaBannerBorder.Visibility = ViewStates.Gone;
            _coordinatorLayout.Visibility = ViewStates.Visible;
            // Failure with no network shows only the placeholder and returns early, which skips
            // creating the fragment and also skips releasing the orientation lock.
            if (!success && !AndroidUtils.IsNetworkAvailable(this))
            {
                DisplayDisconnectedPlaceholder();
                return;
            }
            // Success while offline means the data came from elsewhere than a live request, so the
            // content loads but the user is warned.
            if (success && !AndroidUtils.IsNetworkAvailable(this))
            {
                DisplayDisconnectedDialog();
            }

            // The fragment is built only on the first response this instance receives; later
            // responses leave the existing fragment in place.
            if (_fragment == null)
            {
                try
                {
                    _fragment = HomeFragment.NewInstance(NavigationActivity.HomePageResponse);
                    // We have to do this check because only sending home data if the activity isn't finishing doesn't prevent child fragments of future activities from loading.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
                    {
                        if (!IsFinishing && !IsDestroyed)
                        {
                            // CommitAllowingStateLoss lets the replace go through even after state
                            // was saved; other IllegalStateExceptions are caught and logged below.
                            SupportFragmentManager.BeginTransaction()
                                  .Replace(Resource.Id.contentFrame, _fragment)
                                  .CommitAllowingStateLoss();
                        }
                    }
                    else
                    {
                        if (!IsFinishing)
                        {
                            SupportFragmentManager.BeginTransaction()
                                  .Replace(Resource.Id.contentFrame, _fragment)
                                  .CommitAllowingStateLoss();
                        }
                    }
                }
                catch (Java.Lang.IllegalStateException e)
                {
                    Logger.Error("Failed to load home fragment.", e);
                }
            }

            // Lets the device rotate freely now that the content is in place.
            RequestedOrientation = ScreenOrientation.Sensor;
        }

        void DisplayDisconnectedPlaceholder()
        {
            _contentFrame.Visibility = ViewStates.Gone;
            _disconnectedPlaceholder.Visibility = ViewStates.Visible;
            // Collapsing the app bar keeps the expanded header from covering the placeholder.
            _appBar.SetExpanded(false);
        }

        void DisplayHomePage()
        {
            _disconnectedPlaceholder.Visibility = ViewStates.Gone;
            _contentFrame.Visibility = ViewStates.Visible;
        }

        void DisplayDisconnectedDialog()
        {
            new global::Android.App.AlertDialog.Builder(this)
                .SetTitle("No Connection Detected")
                .SetMessage("We were unable to connect to the internet. You will only be able to view favorite pages while you remain offline.")
                .SetPositiveButton("OK", (dialog, e) => { ((IDialogInterface)dialog).Dismiss(); })
                .SetCancelable(true)
                .Show();
        }
    }
}

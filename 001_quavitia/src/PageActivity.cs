using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;

namespace Com.QuaviTia
{
    /// <summary>
    /// Rotation does not recreate the activity, so the fragment and its WebView keep the loaded
    /// page.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class PageActivity : NavigationActivity
    {
        public const string KeyPageUrl = "pageUrl";

        private PageFragment _pageFragment;
        private NavigationView _tableOfContents;
        private RecyclerView _tableOfContentsRecycler;

        public PageFragment PageFragment
        {
            get { return _pageFragment; }
        }

        public NavigationView TableOfContents
        {
            get { return _tableOfContents; }
        }

        public RecyclerView TableOfContentsRecycler
        {
            get { return _tableOfContentsRecycler; }
        }

        protected override int OnSetContentView()
        {
            return Resource.Layout.ActivityPage;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Base setup, including the interstitial request, runs before the URL check below.
            base.OnCreate(savedInstanceState);

            // This should never be null, added just in case...
            if (Intent == null || Intent.Extras == null || !Intent.Extras.ContainsKey(KeyPageUrl))
            {
                Finish();
                return;
            }
            
            // Grab toc views
            _tableOfContents = FindViewById<NavigationView>(Resource.Id.tableOfContents);
            _tableOfContentsRecycler = FindViewById<RecyclerView>(Resource.Id.tableOfContentsRecycler);

            // The FAB that opens the TOC
            View fab = FindViewById(Resource.Id.fab);
            fab.Click += (sender, e) =>
            {
                DrawerLayout.OpenDrawer(TableOfContents);
            };

            // Clears the weird window title text... consider it a hack!
            SupportActionBar.Title = string.Empty;

            // Determine which page to show and is it a normal or a debug page
            string url = Intent.GetStringExtra(KeyPageUrl);
            global::Android.Support.V4.App.Fragment fragment;
            // In ad debug mode _pageFragment stays null, so the PageFragment property returns
            // null.
            if (AndroidUtils.IsAdDebugMode(this))
            {
                fragment = PageDebugFragment.NewInstance(url);
            }
            else
            {
                // Assigned to _pageFragment since we may need to know its webView properties
                fragment = _pageFragment = PageFragment.NewInstance(url);
            }

            // Create the fragment with the given URL, will bail if it's null or empty...
            SupportFragmentManager
                .BeginTransaction()
                .Replace(Resource.Id.contentFrame, fragment)
                .Commit();
        }
    }
}

/*
 * Hosts the shared navigation drawer, toolbar and full-screen interstitial ad for the app's
 * activities; the subclass picks the layout through OnSetContentView. On each resume it queues
 * extra source downloads (only in HomeActivity) and loads the home page response once into a
 * static field shared by every activity. It then rebuilds the drawer list on a worker thread from
 * saved favorites and that response, and swaps the list in on the UI thread. The interstitial is
 * requested once in OnCreate and shown from both the ad-loaded callback and OnResume, but only
 * when the time delay, load state and visibility checks all pass.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.DoubleClick;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using CommonPCL;
using CommonPCL.Models;
using Square.Picasso;

using Page = CommonPCL.Models.Page;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Uri = Android.Net.Uri;
using View = Android.Views.View;

namespace Com.QuaviTia
{
    /// <summary>
    /// Base activity for the drawer screens; subclasses such as PageActivity supply the layout and
    /// inherit the drawer, search action and interstitial handling.
    /// </summary>
    [Activity]
    public class NavigationActivity : AppCompatActivity
    {
        /// <summary>
        /// The most recent HomePageResponse that we have received.
        /// </summary>
        public static HomePageResponse HomePageResponse = null;

        private DrawerLayout _drawer;
        private Toolbar _toolbar;
        private PublisherInterstitialAd _interstitialAd = null;
        private RecyclerView _navigationRecycler;
        /// <summary>
        /// The list the current adapter shows; click positions index into it, so it is replaced on
        /// the UI thread together with the adapter and never changed in place.
        /// </summary>
        private List<NavigationItem> _navigationItems = new List<NavigationItem>();

        // Tracking developer options clicks
        private DateTime _lastDevClick = DateTime.Now;
        /// <summary>
        /// Counts long clicks that landed within 4 seconds of _lastDevClick; it is reset to 0 when
        /// that window is missed and after a toggle.
        /// </summary>
        private int _devClicks = 0;

        // Tracks whether the page is actually visible to the user
        private bool _isVisible = false;

        public Toolbar Toolbar { get { return _toolbar; } }
        public DrawerLayout DrawerLayout { get { return _drawer; } }

        /// <summary>
        /// The views looked up below must exist in the layout returned by OnSetContentView, or
        /// FindViewById returns null and the following calls throw.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            // Setup main and toolbar views
            SetContentView(OnSetContentView());
            
            // Setup Toolbar
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            // The navigation icon shows as the home button once the toolbar becomes the support
            // action bar, and OnOptionsItemSelected turns a tap on it into opening the drawer.
            _toolbar.SetNavigationIcon(Resource.Drawable.ic_menu_white);
            SetSupportActionBar(_toolbar);
            
            // Setup drawer
            _drawer = FindViewById<DrawerLayout>(Resource.Id.drawer);
            _navigationRecycler = FindViewById<RecyclerView>(Resource.Id.navigationRecycler);
            _navigationRecycler.HasFixedSize = true;
            // The drawer list has no adapter yet; UpdateNavigation attaches one after the home
            // page response is handled.
            _navigationRecycler.SetLayoutManager(new LinearLayoutManager(this));
                        
            // Create and setup the interstitial ad
            _interstitialAd = new PublisherInterstitialAd(this);
            // The ad is only requested at the end of OnCreate, after the listener is attached, so
            // the loaded callback below cannot be missed.
            _interstitialAd.AdUnitId = GetString(Resource.String.ad_unit_id);
            CustomAdListener listener = new CustomAdListener();
            listener.AdClosed += () =>
            {
                Logger.Info("Interstitial ad closed.");
            };
            // The ad is shown as soon as it loads, if DisplayInterstitial's checks allow it;
            // otherwise OnResume tries again later.
            listener.AdLoaded += () =>
            {
                Logger.Info("Interstitial ad loaded.");
                DisplayInterstitial();
            };
            listener.AdOpened += () =>
            {
                Logger.Info("Interstitial ad opened.");
            };
            listener.AdLeftApp += () =>
            {
                Logger.Info("Interstitial ad clicked and left app.");
            };
            listener.AdFailed += (errorCode) =>
            {
                Logger.Info("Interstitial ad failed to load with error code: " + errorCode);
            };
            _interstitialAd.AdListener = listener;
            // This is the only request in this class, so each activity instance loads at most one
            // interstitial.
            RequestNewInterstitialAd();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Set before DisplayInterstitial so the ad can show on this resume; OnPause clears it
            // so a late ad-loaded callback does not show the ad over a paused screen.
            _isVisible = true;

            // We have to wait for the responses to get loaded before displaying the interstitial but the
            // interstitial load is queued in a background thread to prevent UI lockup, so we need to try
            // to display it here again.
            DisplayInterstitial();

            // Initial setup
            InitializeSourceDownloads();
            // Runs on every resume, so the drawer list is rebuilt each time the activity comes
            // back and picks up favorites saved elsewhere.
            InitializeHomeNavigation();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Blocks DisplayInterstitial while another activity or app is in front.
            _isVisible = false;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.NavigationMenu, menu);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's navigation icon reports the framework home id, so a tap opens the
            // drawer instead of navigating up.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                _drawer.OpenDrawer(GravityCompat.Start);
                return true;
            }
            else if (item.ItemId == Resource.Id.actionSearch)
            {
                // Opens search without finishing this activity, so back returns here.
                StartActivity(new Intent(this, typeof (SearchActivity)));
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Appends a favorites section to items: a title row, up to three saved pages, then a "view
        /// all" row; with no saved pages nothing is added.
        /// </summary>
        private void InitializePageCache(List<NavigationItem> items)
        {
            PageCache.Initialize(Library.Configuration);
            List<Page> pages = PageCache.GetSavedPages();
            // Reversed so the last page in the saved list shows first; the null-conditional call
            // skips this when no list exists, and the check below then returns.
            pages?.Reverse();
            if (pages == null || pages.Count == 0)
            {
                return;
            }
            
            // The title row is only added when at least one page exists, so an empty favorites
            // section never shows a lone header.
            items.Add(new NavigationFavoriteTitleItem() { Title = "Recent Favorites" });
            for (int i = 0; i < pages.Count; i++)
            {
                Page page = pages[i];

                string url = APIHelper.GetPageUrl(Library.Configuration.GetGame(), page.title);
                var pageItem = new NavigationFavoritePageItem() { Title = page.title, PageUrl = url };
                items.Add(pageItem);
                // Stops after index 2, so at most three pages show: with five saved pages, items
                // gets the title, pages 0 to 2 of the reversed list, and the view-all row.
                if (i == 2)
                {
                    break;
                }
            }
            
            {
                // Added whenever at least one page was listed, even when there are three or fewer,
                // so the full favorites screen is always reachable from the drawer.
                var pageItem = new NavigationViewAllFavoritesItem() { Title = "View all favorites..." };
                items.Add(pageItem);
            }
        }
        
        /// <summary>
        /// Returns at once for other activities; in HomeActivity it runs on every resume, and the
        /// downloads go to the thread pool so OnResume does not wait for the network.
        /// </summary>
        private void InitializeSourceDownloads()
        {
            // To avoid repeatedly downloading these sources in nearly all of the activities, we'll
            // only download them in the HomeActivity
            if (!(this is HomeActivity))
            {
                return;
            }
            
            // Setup required intents here to share with PageFragments used in other activities
            // This should finish before anything needs to use it, but to ensure they've at least
            // started this must be done before we try to load the HomePageResponse
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                // Download custom source files
                APIHelper.DownloadCSS(Library.Configuration.GetCustomCssUrl(), "custom.css");
                APIHelper.DownloadJS(Library.Configuration.GetCustomJsUrl(), "custom.js");
                // The developer CSS and JS files are fetched in addition to the custom ones, and
                // only while debug mode is on.
                if (AndroidUtils.IsDebugMode(this))
                {
                    APIHelper.DownloadCSS(Library.Configuration.GetDeveloperCssUrl(), "debug.css");
                    APIHelper.DownloadJS(Library.Configuration.GetDeveloperJsUrl(), "debug.js");
                }
            });
        }

        /// <summary>
        /// Adds one section per sidebar present in the static response: a title row and a link row
        /// per entry. If the response or both sidebars are null, items is left unchanged.
        /// </summary>
        private void InitializeWithResponse(List<NavigationItem> items)
        {
            if (HomePageResponse != null)
            {
                if (HomePageResponse.SideBar != null)
                {
                    // The sidebar title becomes a non-clickable title row; the links that follow
                    // keep the response's order.
                    items.Add(new NavigationTitleItem() { Title = HomePageResponse.SideBar.SidebarTitle });
                    foreach (var item in HomePageResponse.SideBar.SidebarLinks)
                    {
                        items.Add(new NavigationPageLinkItem()
                        {
                            Title = item.Title,
                            ImageUrl = item.ImageURL,
                            PageUrl = item.LinkURL
                        });
                    }
                }
                
                // Handled the same way as the first sidebar and placed after it, so its section
                // appears lower in the drawer.
                if (HomePageResponse.CalraliaSideBar != null)
                {
                    items.Add(new NavigationTitleItem() { Title = HomePageResponse.CalraliaSideBar.SidebarTitle });
                    foreach (var item in HomePageResponse.CalraliaSideBar.SidebarLinks)
                    {
                        items.Add(new NavigationPageLinkItem()
                        {
                            Title = item.Title,
                            ImageUrl = item.ImageURL,
                            PageUrl = item.LinkURL
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Lets subclasses start the home page fetch again, for example after
        /// OnHomePageResponseReceived reports a failure.
        /// </summary>
        protected void RetryHomePage()
        {
            InitializeHomeNavigation();
        }

        /// <summary>
        /// Gets the home page response, from the static cache or the network, and passes the
        /// outcome to OnHomePageResponseReceived on the UI thread.
        /// </summary>
        private void InitializeHomeNavigation()
        {
            try
            {
                // The response is static, so once any activity has loaded it, later activities
                // build their drawers at once without a new request.
                if (HomePageResponse != null)
                {
                    // We have it, so no need to wait to start displaying the ad...
                    OnHomePageResponseReceived(true);
                }
                else
                {
                    System.Threading.ThreadPool.QueueUserWorkItem((o) =>
                    {
                        // The out argument writes straight into the static field from the worker
                        // thread; success decides only what is logged and passed on.
                        bool success = APIHelper.GetHomePageResponse(Library.Configuration.GetHomeJsonUrl(), out HomePageResponse);
                        // Back on the UI thread, because OnHomePageResponseReceived and its
                        // overrides may touch views.
                        RunOnUiThread(() =>
                        {
                            OnHomePageResponseReceived(success);
                            if (!success)
                            {
                                Logger.Warn("NavigationActivity => HomePageResponse not received successfully.");
                            }
                        });
                    });
                }
            }
            catch (Exception e)
            {
                Logger.Error(typeof(NavigationActivity).Name + " => InitializeHomeNavigation() failed", e);
            }
        }
        
        /// <summary>
        /// Builds a fresh list off the UI thread, so reading the page cache does not block the
        /// screen, then installs it with a new adapter on the UI thread.
        /// </summary>
        public void UpdateNavigation()
        {
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                var items = new List<NavigationItem>();
                items.Add(new NavigationHeaderItem()
                {
                    Title = "Home"
                });
                // The order of these calls sets the drawer order: Home header, recent favorites,
                // then the sidebar sections from the response.
                InitializePageCache(items);
                InitializeWithResponse(items);

                RunOnUiThread(() =>
                {
                    // Assigned on the UI thread at the same moment the adapter changes, so
                    // OnNavigationItemClicked always indexes the list that is on screen.
                    _navigationItems = items;
                    var adapter = new CustomAdapter(_navigationItems);
                    adapter.ItemClick += OnNavigationItemClicked;
                    adapter.ItemLongClick += OnNavigationItemLongClicked;
                    // A new adapter is created on each rebuild, and the click handlers are
                    // attached to it before it is set.
                    _navigationRecycler.SetAdapter(adapter);
                });
            });
        }

        /// <summary>
        /// This allows access to the Dev Options, temporarily try just doing a long click on the menu
        /// to get to it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNavigationItemLongClicked(object sender, EventArgs e)
        {
            // The drawer closes on any long click, even when the activity is not HomeActivity and
            // the method returns below.
            _drawer.CloseDrawers();

            // Only on the home activity since that will get recreated after the dev/prod toggle
            if (!(this is HomeActivity))
            {
                return;
            }
            
            // Fail the 2 try thing if longer than 4 seconds between the clicks
            var now = DateTime.Now;
            // Measured from the last reset, not from the previous click: with a reset at 0 s, long
            // clicks at 2 s and 3 s toggle, but a click at 5 s misses the window and resets again.
            double seconds = (now - _lastDevClick).TotalSeconds;
            if (seconds > 4)
            {
                // Only this branch moves the timestamp, so a missed click starts a new 4-second
                // window in which two more long clicks are needed.
                _lastDevClick = DateTime.Now;
                _devClicks = 0;
                Logger.Info("NavigationActivity => Not within 4 seconds...");
                return;
            }

            _devClicks++;
            // Two counted clicks after the window starts are needed, so the toggle takes three
            // long clicks in all when the window begins with a reset.
            if (_devClicks >= 2)
            {
                // The count is cleared so that another toggle needs a new set of clicks.
                AndroidUtils.SetDebugMode(this, 1);
                _devClicks = 0;
                Logger.Info("NavigationActivity => Debug mode toggle!");
            }
        }

        /// <summary>
        /// position comes from the view holder's AdapterPosition and indexes _navigationItems;
        /// title rows have no click handler, so they never reach this method.
        /// </summary>
        private void OnNavigationItemClicked(object sender, int position)
        {
            NavigationItem item = _navigationItems[position];
            _drawer.CloseDrawers();

            if (item is NavigationHeaderItem)
            {
                // The home header just closes the drawer when HomeActivity is already showing.
                if (this is HomeActivity)
                {
                    return;
                }
                Intent homeIntent = new Intent(this, typeof(HomeActivity));
                // ClearTask with NewTask replaces the whole task with a fresh HomeActivity, so
                // back does not return to the pages opened before it.
                homeIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(homeIntent);
            }
            else if (item is NavigationPageLinkItem)
            {
                var pageUrlItem = item as NavigationPageLinkItem;
                string game = APIHelper.GetGameFromURL(pageUrlItem.PageUrl);
                // Only links on that site, with a subdomain other than www, open in the in-app
                // PageActivity; every other link goes to an outside app through ACTION_VIEW.
                if (game != "www" && pageUrlItem.PageUrl.ToLower().IndexOf("calralia.com") >= 0)
                {
                    var pageIntent = new Intent(this, typeof(PageActivity));
                    pageIntent.PutExtra(PageActivity.KeyPageUrl, pageUrlItem.PageUrl);
                    StartActivity(pageIntent);
                }
                else
                {
                    // The system chooses the app that handles the link's URI, such as a browser.
                    var browserIntent = new Intent(Intent.ActionView);
                    browserIntent.SetData(Uri.Parse(pageUrlItem.PageUrl));
                    StartActivity(browserIntent);
                }
            }
            else if (item is NavigationFavoritePageItem)
            {
                // The URL is rebuilt from the title and the current game rather than read from the
                // item's PageUrl.
                string url = APIHelper.GetPageUrl(Library.Configuration.GetGame(), item.Title);
                var pageIntent = new Intent(this, typeof(PageActivity));
                pageIntent.PutExtra(PageActivity.KeyPageUrl, url);
                StartActivity(pageIntent);
            }
            else if (item is NavigationViewAllFavoritesItem)
            {
                var favoritesIntent = new Intent(this, typeof(FavoritesActivity));
                StartActivity(favoritesIntent);
            }
        }
        
        /// <summary>
        /// Maps each NavigationItem subtype to a view type, layout and holder; GetItemViewType,
        /// OnCreateViewHolder and OnBindViewHolder must agree on that mapping for the casts in
        /// binding to work.
        /// </summary>
        private class CustomAdapter : RecyclerView.Adapter
        {
            const int HeaderViewType = 0;
            const int TitleViewType = 1;
            const int LinkViewType = 2;
            const int FavoriteViewType = 3;
            const int FavoriteTitleViewType = 4;
            
            List<NavigationItem> _items = new List<NavigationItem>();
            
            public event EventHandler<int> ItemClick;
            public event EventHandler ItemLongClick;

            public CustomAdapter(List<NavigationItem> items)
            {
                // Keeps the caller's list by reference rather than a copy, so it is the same list
                // the activity indexes on click.
                _items = items;
            }

            /// <summary>
            /// Replaces the list and redraws every row without making a new adapter.
            /// </summary>
            public void UpdateItems(List<NavigationItem> items)
            {
                _items = items;
                NotifyDataSetChanged();
            }

            /// <summary>
            /// Both title types share one layout and holder; link, favorite and view-all rows fall
            /// to the default item layout, which handles clicks.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View v;
                switch (viewType)
                {
                    case HeaderViewType:
                        v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.NavigationHeader, parent, false);
                        // Only the header holder gets the long-click callback, so the
                        // developer-options gesture works only on the Home row.
                        return new NavigationHeaderViewHolder(v, OnClick, OnLongClick);
                    case TitleViewType:
                    case FavoriteTitleViewType:
                        v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.NavigationTitleListItem, parent, false);
                        // Title holders get no click callback, so section headings do nothing when
                        // tapped.
                        return new NavigationTitleViewHolder(v);
                    default:
                        v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.NavigationListItem, parent, false);
                        // Reached for LinkViewType and FavoriteViewType, which both use
                        // NavigationItemViewHolder.
                        return new NavigationItemViewHolder(v, OnClick);
                }
            }

            /// <summary>
            /// Holders are reused across rows, so each case sets the icon's visibility every time;
            /// otherwise an icon from an earlier row could stay visible.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                NavigationItem item = _items[position];

                // The view type is worked out again from the item, and the as-casts below depend
                // on it matching the type the holder was created for.
                int viewType = GetItemViewType(position);
                switch (viewType)
                {
                    case HeaderViewType:
                        NavigationHeaderItem headerItem = item as NavigationHeaderItem;
                        NavigationHeaderViewHolder headerHolder = holder as NavigationHeaderViewHolder;
                        headerHolder.Title.Text = headerItem.Title;
                        break;
                    case TitleViewType:
                        NavigationTitleItem titleItem = item as NavigationTitleItem;
                        NavigationTitleViewHolder titleHolder = holder as NavigationTitleViewHolder;
                        titleHolder.Title.Text = titleItem.Title;
                        // Note: Don't clear the Icon's bitmap in _items! It'll disappear for everyone forever...
                        titleHolder.Icon.Visibility = ViewStates.Gone;
                        break;
                    case FavoriteTitleViewType:
                        NavigationFavoriteTitleItem favoriteTitleItem = item as NavigationFavoriteTitleItem;
                        NavigationTitleViewHolder favoriteTitleHolder = holder as NavigationTitleViewHolder;
                        favoriteTitleHolder.Title.Text = favoriteTitleItem.Title;
                        favoriteTitleHolder.Icon.Visibility = ViewStates.Visible;
                        // Note: Don't clear the Icon's bitmap in _items! It'll disappear for everyone forever...
                        Picasso.With(favoriteTitleHolder.Icon.Context)
                            .Load(Resource.Drawable.ic_action_toggle_star)
                            .Fit()
                            .CenterInside()
                            .Into(favoriteTitleHolder.Icon);
                        // The star drawable is tinted with the theme color, and SrcIn keeps its
                        // shape while replacing its own color.
                        Color color = favoriteTitleHolder.Icon.Resources.GetColor(Resource.Color.navigation_favorite_star);
                        favoriteTitleHolder.Icon.SetColorFilter(color, PorterDuff.Mode.SrcIn);
                        break;
                    case LinkViewType:
                        NavigationPageLinkItem linkItem = item as NavigationPageLinkItem;
                        NavigationItemViewHolder linkHolder = holder as NavigationItemViewHolder;
                        linkHolder.Title.Text = linkItem.Title;
                        // Note: Don't clear the Icon's bitmap in _items! It'll disappear for everyone forever...
                        linkHolder.Icon.Visibility = ViewStates.Visible;
                        // When online, Picasso is told not to read its network cache so that
                        // changed icons are fetched again; when offline, cached copies can still
                        // load.
                        if (AndroidUtils.IsNetworkAvailable(linkHolder.Icon.Context))
                        {
                            Picasso.With(linkHolder.Icon.Context)
                                .Load(linkItem.ImageUrl)
                                .NetworkPolicy(NetworkPolicy.NoCache)
                                .Fit()
                                .CenterInside()
                                .Into(linkHolder.Icon);
                        }
                        else
                        {
                            Picasso.With(linkHolder.Icon.Context)
                                .Load(linkItem.ImageUrl)
                                .Fit()
                                .CenterInside()
                                .Into(linkHolder.Icon);
                        }
                        break;
                    default:
                        // Favorite page and view-all rows show only their text; the icon is hidden
                        // because these items have no image.
                        NavigationItemViewHolder itemHolder = holder as NavigationItemViewHolder;
                        itemHolder.Title.Text = item.Title;
                        // Note: Don't clear the Icon's bitmap in _items! It'll disappear for everyone forever...
                        itemHolder.Icon.Visibility = ViewStates.Gone;
                        break;
                }
            }

            /// <summary>
            /// The checks run in this order, and any item matching none of them is treated as a
            /// plain title row.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                NavigationItem item = _items[position];

                if (item is NavigationHeaderItem)
                {
                    return HeaderViewType;
                }
                if (item is NavigationTitleItem)
                {
                    return TitleViewType;
                }
                if (item is NavigationPageLinkItem)
                {
                    return LinkViewType;
                }
                if (item is NavigationFavoritePageItem)
                {
                    return FavoriteViewType;
                }
                if (item is NavigationViewAllFavoritesItem)
                {
                    return FavoriteViewType;
                }
                if (item is NavigationFavoriteTitleItem)
                {
                    return FavoriteTitleViewType;
                }

                // An unknown subtype falls back to the title type, which gets no click handler in
                // OnCreateViewHolder.
                return TitleViewType;
            }

            public override int ItemCount
            {
                get { return _items.Count; }
            }
            
            /// <summary>
            /// Forwards the holder's adapter position to the activity's click handler, if one is
            /// attached.
            /// </summary>
            private void OnClick(int position)
            {
                if (ItemClick != null)
                {
                    ItemClick(this, position);
                }
            }

            /// <summary>
            /// Raises ItemLongClick with null event arguments; OnNavigationItemLongClicked does not
            /// read them.
            /// </summary>
            private void OnLongClick()
            {
                if (ItemLongClick != null)
                {
                    ItemLongClick(this, null);
                }
            }
        }

        /// <summary>
        /// Holder for the Home row; it is the only holder wired for both tap and long press.
        /// </summary>
        private class NavigationHeaderViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;
            
            public NavigationHeaderViewHolder(View v, Action<int> click, Action longClick) : base(v)
            {
                Title = v.FindViewById<TextView>(Resource.Id.navigationHeaderTitle);
                // AdapterPosition is read at click time rather than when the holder is built, so
                // it stays correct after the holder is reused for another position.
                v.Click += (sender, e) => click(AdapterPosition);
                v.LongClick += (sender, e) => longClick();
            }
        }
        
        /// <summary>
        /// Holder for clickable rows with an optional icon: links, favorite pages and the view-all
        /// row.
        /// </summary>
        private class NavigationItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;
            public ImageView Icon;
            
            public NavigationItemViewHolder(View v, Action<int> listener) : base(v)
            {
                v.Click += (sender, e) => listener(AdapterPosition);
                Title = v.FindViewById<TextView>(Resource.Id.navigationItemTitle);
                Icon = v.FindViewById<ImageView>(Resource.Id.navigationItemIcon);
            }
        }
        
        /// <summary>
        /// Holder for non-clickable section headings; the icon is shown only for the favorites
        /// heading.
        /// </summary>
        private class NavigationTitleViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;
            public ImageView Icon;

            public NavigationTitleViewHolder(View v) : base(v)
            {
                Title = v.FindViewById<TextView>(Resource.Id.navigationTitleTitle);
                Icon = v.FindViewById<ImageView>(Resource.Id.navigationTitleIcon);
            }
        }

        /// <summary>
        /// Subclasses override this to react to the response; the base version only rebuilds the
        /// drawer, and does so even when success is false.
        /// </summary>
        protected virtual void OnHomePageResponseReceived(bool success)
        {
            UpdateNavigation();
        }

        /// <summary>
        /// Subclasses return their layout resource id; OnCreate passes this straight to
        /// SetContentView before looking up the shared views.
        /// </summary>
        protected virtual int OnSetContentView()
        {
            return 0;
        }

        /// <summary>
        /// With no response loaded, the lifted comparison against a null delay is false, so no ad
        /// shows until the response arrives.
        /// </summary>
        public static bool ShouldDisplayInterstitial()
        {
            // Don't show it until at least the delay is past...
            var elapsed = DateTime.Now - HomeActivity.StartTime;
            // The log uses the Minutes and Seconds parts of the elapsed time, so after 65 minutes
            // it prints 5 minutes, while the check below uses the total.
            Logger.Info("NavigationActivity => Interstitial delay: " + elapsed.Minutes + ":" + elapsed.Seconds + " of " + HomePageResponse?.InterstitialAdDelay + ":00 has passed.");
            // Example: with a delay of 5 and 6.5 minutes since HomeActivity.StartTime, 6.5 >= 5
            // and the ad may show; at 4.9 minutes it may not.
            return elapsed.TotalMinutes >= HomePageResponse?.InterstitialAdDelay;
        }

        /// <summary>
        /// Builds a targeted ad request from the configuration; any exception, such as a targeting
        /// array with fewer than two entries, is logged and the ad stays unrequested.
        /// </summary>
        private void RequestNewInterstitialAd()
        {
            // An already loaded ad is kept rather than replaced by a new request.
            if (_interstitialAd.IsLoaded)
            {
                return;
            }

            try
            {
                // Each array is read as a key at index 0 and a value at index 1 for custom
                // targeting.
                string[] targeting = Library.Configuration.GetInterstitialTargeting();
                string[] dfp = Library.Configuration.GetDFPName();
                PublisherAdRequest.Builder adRequestBuilder = new PublisherAdRequest.Builder()
                    .AddCustomTargeting(targeting[0], targeting[1])
                    .AddCustomTargeting(dfp[0], dfp[1]);

                // Loading is asynchronous; the listener's AdLoaded or AdFailed callback reports
                // the outcome.
                _interstitialAd.LoadAd(adRequestBuilder.Build());

                Logger.Info("Requesting new interstitial ad.");
            }
            catch (Exception e)
            {
                Logger.Error("NavigationActivity => RequestNewInterstitialAd() failed.", e);
            }
        }

        /// <summary>
        /// Shows the ad only from PageActivity, once the delay has passed, the ad has loaded and
        /// the activity is in the foreground; otherwise it just logs.
        /// </summary>
        private void DisplayInterstitial()
        {
            // Avoid the popup on first page load by making sure it's not the inital "Home Page"
            if (!(this is PageActivity))
            {
                return;
            }
            // Make sure we're allowed to display it
            if (!ShouldDisplayInterstitial())
            {
                return;
            }
            // We could have tried to do this before but it failed because some needed stuff wasn't yet
            // loaded. Now that the scripts are loaded though, we can still show it, even if we're no
            // longer on the Home Activity.
            if (_interstitialAd.IsLoaded && _isVisible)
            {
                Logger.Info("Displaying interstitial ad on " + GetType());
                // Called from both the ad-loaded callback and OnResume, so whichever happens last,
                // once all checks pass, shows the ad.
                _interstitialAd.Show();
            }
            else
            {
                Logger.Info("Interstitial ad not ready or it's too soon!");
            }
        }
    }
}

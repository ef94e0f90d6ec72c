/*
 * Shows one page, given by URL, in a WebView inside a scroll view, with top and bottom ad views, a
 * table-of-contents list in the host activity's drawer, a favorites toggle, sharing and
 * find-in-page. NewInstance packs the URL and any anchor into arguments, and OnCreate reads them
 * back. OnResume calls DownloadPage, which fetches the page on a thread-pool thread and returns to
 * the UI thread to run LoadPage or show the disconnected placeholder. _page and _isCached are
 * written by background work and read by UI callbacks. The host activity is cast to PageActivity
 * and NavigationActivity and dereferenced without null checks.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CommonPCL;
using CommonPCL.Models;
using Android.Gms.Ads;
using Android.Gms.Ads.DoubleClick;
using ActionMode = Android.Support.V7.View.ActionMode;

namespace Com.QuaviTia
{
    public class PageFragment : global::Android.Support.V4.App.Fragment, ActionMode.ICallback
    {
        #region Variables

        /// <summary>
        /// Null until a download succeeds. APIHelper.GetPage fills it on a background thread
        /// through its out parameter, and later DownloadPage calls reuse it instead of fetching
        /// again.
        /// </summary>
        Page _page;
        NestedScrollView _scrollView;
        global::Android.Webkit.WebView _webView;
        /// <summary>
        /// Copied from the "pageUrl" argument in OnCreate; also the text sent by Share.
        /// </summary>
        string _pageUrl;
        /// <summary>
        /// Text after the first '#' of the URL, or null; used by ScrollToAnchor when it gets no
        /// explicit anchor.
        /// </summary>
        string _pageAnchor;
        /// <summary>
        /// Whether PageCache holds the page. It picks the favorites icon and title, and whether the
        /// toggle removes or saves the page.
        /// </summary>
        bool _isCached;

        // Find in Page
        ActionMode _findInPageActionMode;
        /// <summary>
        /// Created anew by each ShowFindInPage and attached to the menu in OnCreateActionMode, so
        /// it must exist before the action mode starts.
        /// </summary>
        FindInPageActionProvider _findInPageActionProvider;

        // Ads
        PublisherAdView _topAdView;
        /// <summary>
        /// Both ad views are found in OnCreateView, so every lifecycle method that pauses, resumes
        /// or destroys them assumes that method has already run.
        /// </summary>
        PublisherAdView _bottomAdView;

        // Disconnected Placeholder
        View _disconnectedPlaceholder;

        // Side-Effect Variables
        bool _pageLoaded;

        // Helpers
        PageActivity PageActivity => Activity as PageActivity;

        #endregion

        #region Properties

        public global::Android.Webkit.WebView WebView => _webView;
        public Page Page => _page;

        #endregion

        #region Constructors

        /// <summary>
        /// Returns null for a null or empty URL, so callers must check the result before adding the
        /// fragment.
        /// </summary>
        public static PageFragment NewInstance(string pageUrl)
        {
            if (string.IsNullOrEmpty(pageUrl))
            {
                return null;
            }
            
            var pageFragment = new PageFragment();
            var arguments = new Bundle();
            arguments.PutString("pageUrl", pageUrl);

                // Check for an anchor
            if (pageUrl.Contains("#"))
            {
                // IndexOf finds the first '#', so "Foo#History" stores "History" and "A#b#c"
                // stores "b#c". "Foo#" leaves an empty anchor, which is not stored.
                int pos = pageUrl.IndexOf("#");
                string anchor = pageUrl.Substring(pos + 1);
                if (!string.IsNullOrEmpty(anchor))
                {
                    arguments.PutString("pageAnchor", anchor);
                }
            }

            Logger.Info("New page fragment: " + pageUrl);
            pageFragment.Arguments = arguments;
            return pageFragment;
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Without a "pageUrl" argument it pops the back stack and returns early, leaving _pageUrl
        /// null and the options menu off.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Arguments == null || !Arguments.ContainsKey("pageUrl"))
            {
                // Finish this fragment if not given a page URL
                Activity.SupportFragmentManager.PopBackStack();
                return;
            }

            if (Arguments.ContainsKey("pageAnchor"))
            {
                _pageAnchor = Arguments.GetString("pageAnchor");
            }
            HasOptionsMenu = true;
            _pageUrl = Arguments.GetString("pageUrl");
        }
        /// <summary>
        /// Pauses the WebView and both ads before the base call, mirroring OnResume.
        /// </summary>
        public override void OnPause()
        {
            _webView.OnPause();
            _topAdView.Pause();
            _bottomAdView.Pause();
            base.OnPause();
        }
        /// <summary>
        /// Runs DownloadPage on every resume. After the first successful load, that call only
        /// records another analytics page view.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            DownloadPage();
            _webView.OnResume();
            _topAdView.Resume();
            _bottomAdView.Resume();
        }
        /// <summary>
        /// Releases both ad views; the WebView is not touched here.
        /// </summary>
        public override void OnDestroy()
        {
            _topAdView.Destroy();
            _bottomAdView.Destroy();
            base.OnDestroy();
        }
        /// <summary>
        /// Writes the WebView's state into the same bundle, which OnCreateView passes to
        /// RestoreState when the fragment is recreated.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            _webView.SaveState(outState);
        }

        #endregion
        #region Create Layout

        /// <summary>
        /// Wiring order matters: the chrome client's events are hooked before the client is set,
        /// and JavaScript is enabled because LoadPage loads jQuery and a custom script and
        /// ScrollToAnchor calls scrollAnchor through a javascript: URL.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.FragmentPage, container, false);

            _scrollView = view.FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);

            // The chrome client raises TableClick with a table's HTML and TableOfContentsScroll
            // with a scroll position; both are handled below.
            var client = new CustomWebChromeClient(Activity);
            client.TableClick += OnTableClicked;
            client.TableOfContentsScroll += OnTableOfContentsScrolled;


            _webView = view.FindViewById<global::Android.Webkit.WebView>(Resource.Id.webView);
            if (savedInstanceState != null)
            {
                // Restores state saved by OnSaveInstanceState before the client and settings are
                // applied.
                _webView.RestoreState(savedInstanceState);
            }
            _webView.SetWebChromeClient(client);
            _webView.Settings.JavaScriptEnabled = true;

            // TOC
            PageActivity.TableOfContentsRecycler.HasFixedSize = true;
            // The recycler lives in PageActivity, not this layout. Only its layout manager is set
            // here; LoadPage gives it an adapter once the page exists.
            PageActivity.TableOfContentsRecycler.SetLayoutManager(new global::Android.Support.V7.Widget.LinearLayoutManager(Activity));

            // Ads
            _topAdView = view.FindViewById<PublisherAdView>(Resource.Id.topAdView);
            _bottomAdView = view.FindViewById<PublisherAdView>(Resource.Id.bottomAdView);
            // Called only after both ad views are found, because LoadAds loads into both.
            LoadAds();

            // Disconnected Placeholder
            _disconnectedPlaceholder = view.FindViewById(Resource.Id.disconnectedPlaceholder);
            TextView disconnectedTitle = view.FindViewById<TextView>(Resource.Id.disconnectedTitle);
            disconnectedTitle.Text = "Unable to load this page because of internet " +
                                     "related complications and tube cramping.";
            Button disconnectedRetry = view.FindViewById<Button>(Resource.Id.disconnectedRetry);
            // _pageLoaded is still false after a failure, so Retry makes DownloadPage show the
            // scroll view again and fetch anew.
            disconnectedRetry.Click += (sender, e) => { DownloadPage(); };  // Retry button

            return view;
        }

        /// <summary>
        /// Opens the tapped table's HTML in a dialog titled with the page title; it expects _page
        /// to be loaded.
        /// </summary>
        void OnTableClicked(object sender, string html)
        {
            var fragment = TableDialogFragment.NewInstance(html, _page.title);
            fragment.Show(FragmentManager, "table");
        }

        /// <summary>
        /// On the first call it shows the scroll view, then resolves _page off the UI thread. On
        /// success it refreshes the cache state and posts LoadPage; on failure it shows the
        /// placeholder when offline, or a toast and closes the activity when online.
        /// </summary>
        void DownloadPage()
        {
            if (_pageLoaded)
            {
                AnalyticsHelper.TrackView("Page/" + _page.title);
                return;
            }

            // Hides any placeholder from an earlier failure before the new attempt.
            DisplayPage();
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                bool success;
                // Get the page from the server
                if (_page != null)
                {
                    Logger.Info("PageFragment => DownloadPage - Already had page downloaded.");
                    success = true;
                }
                else
                {
                    // GetPage reports success and fills _page; success with a null page still goes
                    // to the failure branch below.
                    success = APIHelper.GetPage(_pageUrl, out _page);
                }

                // Stop if the fragment is no longer attached
                if (Activity == null)
                {
                    // The fragment was detached while the work ran, so there is no activity to
                    // post UI work to.
                    return;
                }

                if (success && _page != null)
                {
                    // Worked out before LoadPage runs, so the InvalidateOptionsMenu there draws
                    // the right favorites icon.
                    _isCached = PageCache.IsPageCached(_page);
                    if (_isCached && AndroidUtils.IsNetworkAvailable(Activity))
                    {
                        // Refresh the cached copy while online
                        PageCache.SavePage(_page);
                    }
                    // WebView and view changes must happen on the UI thread, so every result is
                    // posted back through RunOnUiThread.
                    Activity.RunOnUiThread(() => { LoadPage(); });
                }
                else
                {
                    // No network shows the placeholder with its retry button. A failure while
                    // online gives up on the page and finishes the activity.
                    if (!AndroidUtils.IsNetworkAvailable(Activity))
                    {
                        Activity.RunOnUiThread(() => { DisplayDisconnectedPlaceholder(); });
                    }
                    else
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(PageActivity, "Page could not be loaded.", ToastLength.Short).Show();
                            PageActivity.Finish();
                        });                        
                    }

                }
            });
        }

        /// <summary>
        /// Each configuration getter returns a key/value pair at indexes 0 and 1. Both requests
        /// carry the GetDFPName pair, and the top and bottom requests add the ATF and BTF pairs.
        /// Any exception, such as a null Configuration when Initialize was never called or an array
        /// shorter than two, is logged, and the ad requests not yet made are skipped.
        /// </summary>
        void LoadAds()
        {
            try
            {
                var dfp = Library.Configuration.GetDFPName();
                var atf = Library.Configuration.GetATFTargeting();
                var topAd = new PublisherAdRequest.Builder().AddCustomTargeting(atf[0], atf[1])
                    .AddCustomTargeting(dfp[0], dfp[1]);
                _topAdView.LoadAd(topAd.Build());

                var btf = Library.Configuration.GetBTFTargeting();
                var bottomAd = new PublisherAdRequest.Builder().AddCustomTargeting(btf[0], btf[1])
                    .AddCustomTargeting(dfp[0], dfp[1]);
                _bottomAdView.LoadAd(bottomAd.Build());
            }
            catch (Exception ex)
            {
                Logger.Error("PageFragment => LoadAds() failed.", ex);
            }
        }

        #endregion
        #region Menu Item Selection

        /// <summary>
        /// Runs again after each InvalidateOptionsMenu, so the star and its title follow _isCached:
        /// filled with "Remove" when cached, outline with "Add" otherwise.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.PageMenu, menu);

            if (_isCached)
            {
                menu.FindItem(Resource.Id.actionToggleFavorite).SetIcon(Resource.Drawable.ic_action_toggle_star);
                menu.FindItem(Resource.Id.actionToggleFavorite).SetTitle("Remove from Favorites");
            }
            else
            {
                menu.FindItem(Resource.Id.actionToggleFavorite).SetIcon(Resource.Drawable.ic_action_toggle_star_outline);
                menu.FindItem(Resource.Id.actionToggleFavorite).SetTitle("Add to Favorites");
            }
        }

        /// <summary>
        /// Share sends the page URL with a subject made of the title-cased game name and the page
        /// title. Before the page loads, _page?.title is null and adds nothing after the space.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.actionShare)
            {
                // Share
                var intent = new Intent(Intent.ActionSend);
                intent.SetType("text/plain");
                intent.PutExtra(Intent.ExtraText, _pageUrl);
                intent.PutExtra(Intent.ExtraSubject, AndroidUtils.ToTitleCase(Library.Configuration.GetGame())
                    + " " + _page?.title);
                StartActivity(Intent.CreateChooser(intent, "Share page to..."));

                // Analytics
                AnalyticsHelper.TrackEvent("Click", "Share", _page?.title);
                return true;
            }
            else if (item.ItemId == Resource.Id.actionToggleFavorite)
            {
                // Toggle Favorite
                if (_page != null)
                {
                    // Cache work runs off the UI thread; the result is posted back. _isCached
                    // changes only on success, and the menu is redrawn either way so the icon
                    // matches the state.
                    System.Threading.ThreadPool.QueueUserWorkItem(o =>
                    {
                        if (_isCached)
                        {
                            bool success = PageCache.RemovePage(_page);
                            Activity.RunOnUiThread(() =>
                            {
                                if (success)
                                {
                                    _isCached = false;
                                    Toast.MakeText(Activity, "Page has been removed as a favorite.",
                                                   ToastLength.Short).Show();

                                    // Analytics
                                    AnalyticsHelper.TrackEvent("Favorite", "Removed", _page.title);

                                    // Update the navigation
                                    var navigationActivity = Activity as NavigationActivity;
                                    // The host activity is cast to NavigationActivity so its
                                    // navigation can be rebuilt after the favorite changes.
                                    navigationActivity.UpdateNavigation();
                                }
                                else
                                {
                                    Toast.MakeText(Activity, "Failed to remove page as a favorite.",
                                                   ToastLength.Short).Show();
                                }
                                Activity.InvalidateOptionsMenu();
                            });
                        }
                        else
                        {
                            bool success = PageCache.SavePage(_page);
                            Activity.RunOnUiThread(() =>
                            {
                                if (success)
                                {
                                    _isCached = true;
                                    Toast.MakeText(Activity, "Page has been added as a favorite.",
                                                   ToastLength.Short).Show();

                                    // Analytics
                                    AnalyticsHelper.TrackEvent("Favorite", "Added", _page.title);

                                    // Update the navigation
                                    var navigationActivity = Activity as NavigationActivity;
                                    navigationActivity.UpdateNavigation();
                                }
                                else
                                {
                                    Toast.MakeText(Activity, "Failed to add page as a favorite.", ToastLength.Short).Show();
                                }
                                Activity.InvalidateOptionsMenu();
                            });
                        }
                    });
                }
                // The tap counts as handled even when _page is null and nothing was queued.
                return true;
            }
            else if (item.ItemId == Resource.Id.actionFindInPage)
            {
                ShowFindInPage();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #region Page Loading

        /// <summary>
        /// Runs on the UI thread after a successful download. It builds a document with a
        /// stylesheet link, jQuery from the app assets, a script from local storage and the page's
        /// HTML; fills the table of contents; and marks the page loaded so later resumes skip the
        /// download.
        /// </summary>
        void LoadPage()
        {

            // Set Title
            if (PageActivity.SupportActionBar != null)
            {
                PageActivity.SupportActionBar.Title = _page.title;
            }

            // Use either default or debug CSS and JS
            var css = "custom.css";
            var javascript = "custom.js";
            bool debugMode = AndroidUtils.IsDebugMode(Activity);
            // Debug mode swaps in debug.css and debug.js; both names resolve in local storage like
            // the defaults.
            if (debugMode)
            {
                css = "debug.css";
                javascript = "debug.js";
            }

            // Build the HTML
            var html = new System.Text.StringBuilder();
            // The stylesheet path is relative, so it resolves against the local-storage base URL
            // passed to LoadDataWithBaseURL below.
            html.Append("<link href='" + css + "' type='text/css' rel='stylesheet'/>");
            html.Append("<script src='file:///android_asset/jquery.min.js'></script>");
            html.Append("<script src='file:///" + PCLStorage.FileSystem.Current.LocalStorage.Path + "/" + javascript 
                        + "'></script>");
            html.Append(_page.text.HTML);

            // Table of Contents
            var toc = new CustomAdapter(_page);
            toc.ItemClick += OnTableOfContentsItemClicked;
            if (PageActivity.TableOfContentsRecycler != null)
            {
                PageActivity.TableOfContentsRecycler.SetAdapter(toc);
            }


            Activity.InvalidateOptionsMenu();
            // The WebView client gets this fragment along with the activity and page title, so it
            // can call back into the fragment.
            _webView.SetWebViewClient(new CustomWebViewClient(Activity, _page.title, this));
            _webView.LoadDataWithBaseURL("file:///" + PCLStorage.FileSystem.Current.LocalStorage.Path + "/",
                                         html.ToString(), "text/html; charset=utf-8", "base64", null);
            _pageLoaded = true;

            // Analytics
            AnalyticsHelper.TrackView("Page/" + _page.title);
        }

        #endregion

        #region Table of Contents

        /// <summary>
        /// Closes the drawer, then looks up the section by the adapter position. This works because
        /// CustomAdapter lists _page.sections in the same order.
        /// </summary>
        void OnTableOfContentsItemClicked(object sender, int position)
        {
            // Close TOC drawer
            var navigationActivity = Activity as NavigationActivity;
            navigationActivity.DrawerLayout.CloseDrawer(PageActivity.TableOfContents);

            var section = _page.sections[position];
            Logger.Info("PageFragment => OnTableOfContentsItemSelected() title: " + section.line + ", anchor: " + section.anchor);
            ScrollToAnchor(section.anchor);
            AnalyticsHelper.TrackEvent("Click", "TOC", _page.title + section.anchor);
        }

        /// <summary>
        /// With no argument it uses the URL's anchor and waits 1000 ms for the page to set up. An
        /// explicit anchor waits 100 ms; no anchor at all does nothing. new Handler() binds to the
        /// calling thread's looper, so call it from the UI thread.
        /// </summary>
        public void ScrollToAnchor(string anchor = null)
        {
            var delay = 100;
            if (anchor == null && _pageAnchor != null)
            {
                anchor = _pageAnchor;
                // Wait for everything to initialize
                delay = 1000;
            }
            else if (anchor == null)
            {
                return;
            }

            new Handler().PostDelayed(() => {
                // The anchor is escaped first, so it cannot end the quoted JavaScript string.
                _webView.LoadUrl(string.Format("javascript:scrollAnchor('{0}');", ToJavaScriptStringContent(anchor)));
            }, delay);
        }

        static string ToJavaScriptStringContent(string value)
        {
            var builder = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                {
                    builder.Append(c);
                }
                else
                {
                    builder.Append("\\u").Append(((int)c).ToString("x4"));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Adds 30 to the position, scales it by display density into device pixels, and offsets it
        /// by the top ad's height. For example, 200 at density 2.0 with a 100 px ad gives (230 × 2)
        /// + 100 = 560.
        /// </summary>
        void OnTableOfContentsScrolled(object sender, int scrollTo)
        {
            var convertedScrollTo = (int) ((scrollTo + 30) * PageActivity.Resources.DisplayMetrics.Density);
            convertedScrollTo += _topAdView.Height;

            if (_scrollView != null)
            {
                _scrollView.SmoothScrollTo(_scrollView.ScrollX, convertedScrollTo);
            }
        }

        #endregion

        #region Find In Page

        /// <summary>
        /// A fresh provider is made before StartSupportActionMode, which calls OnCreateActionMode
        /// with this fragment as the callback.
        /// </summary>
        public void ShowFindInPage()
        {
            var activity = Activity as PageActivity;
            _findInPageActionProvider = new FindInPageActionProvider(activity);
            activity.StartSupportActionMode(this);
        }

        /// <summary>
        /// Returns true only when it finished an open action mode, so a caller can tell whether the
        /// request was used.
        /// </summary>
        public bool CloseFindInPage()
        {
            if (_findInPageActionMode != null)
            {
                _findInPageActionMode.Finish();
                return true;
            }
            return false;
        }

        #endregion

        #region Disconnected Placeholder

        /// <summary>
        /// Swaps the page for the retry placeholder; DisplayPage does the reverse.
        /// </summary>
        void DisplayDisconnectedPlaceholder()
        {
            _scrollView.Visibility = ViewStates.Gone;
            _disconnectedPlaceholder.Visibility = ViewStates.Visible;
        }

        void DisplayPage()
        {
            _disconnectedPlaceholder.Visibility = ViewStates.Gone;
            _scrollView.Visibility = ViewStates.Visible;
        }

        #endregion

        #region Action Mode

        /// <summary>
        /// Adds one find-in-page item backed by the provider; returning true starts the mode.
        /// </summary>
        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            var item = menu.Add(Resource.String.action_find_in_page);
            MenuItemCompat.SetActionProvider(item, _findInPageActionProvider);

            return true;
        }

        /// <summary>
        /// The provider handles the item, so no click is handled here.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            return false;
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
            _findInPageActionMode = null;
            // Removes the search highlights the find-in-page session left in the WebView.
            _webView.ClearMatches();
        }

        /// <summary>
        /// Returning false tells the framework the menu was not changed.
        /// </summary>
        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }

        #endregion

        #region Adapter
        /// <summary>
        /// Lists one row per page section. A number without a '.' uses SubMenuItemViewType and the
        /// TocSubMenuListItem layout, so "2" takes that row and "2.1" the TocMenuListItem row.
        /// </summary>
        class CustomAdapter : RecyclerView.Adapter
        {
            const int SubMenuItemViewType = 0;
            const int MenuItemViewType = 1;
            Page _page;

            public event EventHandler<int> ItemClick;

            public CustomAdapter(Page page)
            {
                _page = page;
            }

            /// <summary>
            /// Returns null for any other view type, which GetItemViewType never produces.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                switch (viewType)
                {
                    case SubMenuItemViewType:
                        var itemView = LayoutInflater.From(parent.Context)
                                                     .Inflate(Resource.Layout.TocSubMenuListItem, parent, false);
                        return new SubMenuItemViewHolder(itemView, OnClick);
                    case MenuItemViewType:
                        var menuView = LayoutInflater.From(parent.Context)
                                                     .Inflate(Resource.Layout.TocMenuListItem, parent, false);
                        return new MenuItemViewHolder(menuView, OnClick);
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Rows read "number - line", so section "2.1" titled "Career" shows "2.1 - Career".
            /// Each view holder is cast to the type that matches its row.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
            {
                var section = _page.sections[position];
                string sectionTitle = string.Format("{0} - {1}", section.number, section.line);
                var itemViewType = GetItemViewType(position);
                switch (itemViewType)
                {
                    case SubMenuItemViewType:
                        {
                            var subMenuItemViewHolder = viewHolder as SubMenuItemViewHolder;
                            subMenuItemViewHolder.Title.Text = sectionTitle;
                            break;
                        }
                    default:
                        {
                            var menuItemViewHolder = viewHolder as MenuItemViewHolder;
                            menuItemViewHolder.Title.Text = sectionTitle;
                            break;
                        }
                }
            }

            public override int GetItemViewType(int position)
            {
                var section = _page.sections[position];
                if (!section.number.Contains("."))
                    return SubMenuItemViewType;
                return MenuItemViewType;
            }

            public override int ItemCount => _page.sections.Count;

            /// <summary>
            /// Passes the position on to whoever subscribed to ItemClick; with no handler the click
            /// does nothing.
            /// </summary>
            void OnClick(int position)
            {
                ItemClick?.Invoke(this, position);
            }
        }

        /// <summary>
        /// The click handler reads AdapterPosition at click time, so a recycled row reports its
        /// current position, not the one it was bound with.
        /// </summary>
        class SubMenuItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;

            public SubMenuItemViewHolder(View v, Action<int> listener)
                : base(v)
            {
                // Locate and cache view references:
                Title = v.FindViewById<TextView>(Resource.Id.title);
                Title.Click += (sender, e) => listener(AdapterPosition);
            }
        }

        /// <summary>
        /// Same as SubMenuItemViewHolder; the two differ only in the layout inflated for them.
        /// </summary>
        class MenuItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;

            public MenuItemViewHolder(View v, Action<int> listener) : base(v)
            {
                // Locate and cache view references:
                Title = v.FindViewById<TextView>(Resource.Id.title);
                Title.Click += (sender, e) => listener(AdapterPosition);
            }
        }
        #endregion
    }
}

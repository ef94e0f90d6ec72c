/*
 * Shows one downloaded page in a WebView and fills a table of contents with its sections. On
 * resume, DownloadPage fetches the page on a pool thread, or reuses `_page` if it is already set.
 * It then calls LoadPage on the UI thread. LoadPage puts a stylesheet, jQuery and a local script
 * before the page HTML, attaches the contents adapter to the activity's RecyclerView and sets
 * `_pageLoaded`, so later resumes do nothing. The options menu shares the page URL, adds or
 * removes the page from PageCache off the UI thread, or downloads the debug CSS and JS again and
 * reloads. A table tapped in the WebView opens in TableDialogFragment.
 */
using System;
using Android.OS;
using Android.Webkit;
using Android.Views;
using System.Threading;

using CommonPCL.Models;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using System.Text;
using PCLStorage;
using Android.Support.V7.View;
using CommonPCL;
using Android.Widget;
using Android.Content;
using Android.Support.V4.View;
using static Com.QuaviTia.Library;
using ActionMode = Android.Support.V7.View.ActionMode;

namespace Com.QuaviTia
{
	public class PageDebugFragment : global::Android.Support.V4.App.Fragment, ActionMode.ICallback
	{
		/// <summary>
		/// Lists `_page.sections` in order. A section number without a dot gets the sub-menu layout
		/// and a dotted one gets the menu layout. Taps come back out through ItemClick as the
		/// adapter position.
		/// </summary>
		class CustomAdapter : global::Android.Support.V7.Widget.RecyclerView.Adapter {

			private const int SubMenuItemViewType = 0;
			private const int MenuItemViewType = 1;

			private Page _page;

			public event EventHandler<int> ItemClick;

			public CustomAdapter(Page page) {
				_page = page;
			}

			/// <summary>
			/// The view type comes from GetItemViewType. Both holders get this adapter's OnClick,
			/// so a tap on either kind reports through the same ItemClick event.
			/// </summary>
			public override global::Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup viewGroup, int viewType) {
				View view;
				switch (viewType) {
					case SubMenuItemViewType:
						view = global::Android.Views.LayoutInflater.From(viewGroup.Context)
							.Inflate(Resource.Layout.TocSubMenuListItem, viewGroup, false);
						return new SubMenuItemViewHolder(view, OnClick);
					case MenuItemViewType:
						view = global::Android.Views.LayoutInflater.From(viewGroup.Context)
							.Inflate(Resource.Layout.TocMenuListItem, viewGroup, false);
						return new MenuItemViewHolder(view, OnClick);
					default:
						return null;
				}
			}

			public override void OnBindViewHolder(global::Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, int position) {
				Section section = _page.sections[position];
				// For example, number "2" and line "History" give the title "2 - History".
				string title = string.Format("{0} - {1}", section.number, section.line);

				// The cast below only succeeds because OnCreateViewHolder built the holder for
				// this same view type.
				int viewType = GetItemViewType(position);
				if (viewType == SubMenuItemViewType) {
					SubMenuItemViewHolder vh = viewHolder as SubMenuItemViewHolder;
					vh.Title.Text = title;
				} else {
					MenuItemViewHolder vh = viewHolder as MenuItemViewHolder;
					vh.Title.Text = title;
				}
			}

			public override int GetItemViewType(int position) {
				Section section = _page.sections[position];

				// For example, number "3" returns type 0 (sub-menu layout) and "3.1" returns type
				// 1 (menu layout).
				if (!section.number.Contains(".")) {
					return SubMenuItemViewType;
				} else {
					return MenuItemViewType;
				}
			}

			public override int ItemCount {
				get { return _page.sections.Count; }
			}

			void OnClick(int position) {
				// A tap is dropped when no handler is attached.
				if (ItemClick != null)
					ItemClick(this, position);
			}
		}

		class SubMenuItemViewHolder : global::Android.Support.V7.Widget.RecyclerView.ViewHolder {
			public TextView Title;

			public SubMenuItemViewHolder(View v, Action<int> listener) : base(v) {
				Title = v.FindViewById<TextView>(Resource.Id.title);
				// AdapterPosition is read when the tap happens rather than when the holder is
				// built, so a reused holder reports its current row.
				Title.Click += (sender, e) => listener(AdapterPosition);
			}
		}

		class MenuItemViewHolder : global::Android.Support.V7.Widget.RecyclerView.ViewHolder {
			public TextView Title;

			public MenuItemViewHolder(View v, Action<int> listener) : base(v) {
				Title = v.FindViewById<TextView>(Resource.Id.title);
				Title.Click += (sender, e) => listener(AdapterPosition);
			}
		}

		private PageActivity PageActivity {
			// The `as` cast yields null when the host activity is not a PageActivity.
			get { return Activity as PageActivity; }
		}

		//Properties
		public WebView WebView
		{
			get { return _webView; }
		}

		public Page Page
		{
			get { return _page; }
		}

		//Fields
		private Page _page;
		private WebView _webView;
		/// <summary>
		/// Comes from Arguments in OnCreate. It is used both to fetch the page and as the text that
		/// is shared.
		/// </summary>
		private string _pageUrl;
		/// <summary>
		/// Set after a download and after each successful favourite toggle. OnCreateOptionsMenu
		/// reads it to pick the star icon and title.
		/// </summary>
		private bool _isCached;

		private ActionMode _findInPageActionMode;
		private FindInPageActionProvider _findInPageActionProvider;

		private View _disconnectedPlaceholder;
		/// <summary>
		/// Set only by LoadPage. Once it is true, DownloadPage returns at once, so resuming or
		/// pressing retry does not load the page again.
		/// </summary>
		private bool _pageLoaded;


		/// <summary>
		/// Returns null for a null or empty URL. The URL goes in Arguments under "pageUrl", which
		/// OnCreate reads back.
		/// </summary>
		public static PageDebugFragment NewInstance(string pageUrl)
		{
			if (string.IsNullOrEmpty(pageUrl))
				return null;

			var fragment = new PageDebugFragment();
			var args = new Bundle();
			args.PutString("pageUrl", pageUrl);

			Logger.Info("New page fragment: " + pageUrl);
			fragment.Arguments = args;

			return fragment;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// With no URL nothing can load, so the fragment pops itself and leaves HasOptionsMenu
			// and `_pageUrl` unset.
			if (Arguments == null || !Arguments.ContainsKey("pageUrl"))
			{
				Activity.SupportFragmentManager.PopBackStack();
				return;
			}

			HasOptionsMenu = true;

			_pageUrl = Arguments.GetString("pageUrl");
		}

		public override void OnPause()
		{
			base.OnPause();
			_webView.OnPause();
		}

		public override void OnResume()
		{
			base.OnResume();

			// Runs on every resume, but does nothing after the first successful LoadPage.
			DownloadPage();
			_webView.OnResume();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
		}

		public override View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.FragmentPageDebug, container, false);

			// The chrome client reports tapped tables (with their HTML) and contents scrolling,
			// and both are handled below.
			var customWebChromeClient = new CustomWebChromeClient(Activity);
			customWebChromeClient.TableClick += OnTableClicked;
			customWebChromeClient.TableOfContentsScroll += OnTableOfContentsScrolled;
			_webView = view.FindViewById<WebView>(Resource.Id.webView);
			_webView.SetWebChromeClient(customWebChromeClient);
			_webView.Settings.JavaScriptEnabled = true;
			// This static WebView switch turns on remote debugging for every WebView in the app
			// process, not only this one.
			WebView.SetWebContentsDebuggingEnabled(true);

			// The RecyclerView belongs to the activity. Its adapter is attached later in LoadPage,
			// once the sections are known.
			PageActivity.TableOfContentsRecycler.HasFixedSize = true;
			PageActivity.TableOfContentsRecycler.SetLayoutManager(new LinearLayoutManager(Activity));

			_disconnectedPlaceholder = view.FindViewById(Resource.Id.disconnectedPlaceholder);
			var disconnectedTitle = view.FindViewById<TextView>(Resource.Id.disconnectedTitle);
			disconnectedTitle.Text = "Unable to load this page because of internet related complications and tube cramping.";
			var retryButton = view.FindViewById<Button>(Resource.Id.disconnectedRetry);
			// Retry reuses DownloadPage, which does nothing once the page has loaded.
			retryButton.Click += (object sender, EventArgs e) => { DownloadPage(); };

			return view;
		}

		private void OnTableClicked(object sender, string html) {
			// NewInstance returns null for empty HTML, and then no dialog is shown.
			var dialog = TableDialogFragment.NewInstance(html, _page.title);
			if (dialog != null)
				dialog.Show(FragmentManager, "table");
		}

		public override void OnAttach(global::Android.Content.Context context)
		{
			base.OnAttach(context);
		}

		/// <summary>
		/// Every step after queueing runs on a pool thread, and UI work is sent back with
		/// RunOnUiThread. Failure covers both a false result and a null page, and it ends the whole
		/// activity rather than only this fragment.
		/// </summary>
		private void DownloadPage()
		{
			if (_pageLoaded)
				return;
			
			ThreadPool.QueueUserWorkItem(
				o =>
				{
					bool success;
					if (_page != null) //If page was already downloaded previously.
					{
						Logger.Info("PageFragment => DownloadPage - Already had page downloaded.");
						success = true;
					}
					else
					{
						// The out argument writes straight into the `_page` field, so a later call
						// takes the reuse branch above.
						success = APIHelper.GetPage(_pageUrl, out _page);
					}

					//Make sure activity is still set
					if (Activity == null)
						return;

					// The cache check must finish before LoadPage, because LoadPage invalidates
					// the options menu and the menu reads `_isCached`.
					if (success && _page != null)
					{
						_isCached = PageCache.IsPageCached(_page);
						// A cached page is saved again only while the network is up, which
						// replaces the stored copy with the newly fetched one.
						if (_isCached && AndroidUtils.IsNetworkAvailable(Activity))
						{
							PageCache.SavePage(_page); //If page is a cached, re-save it since it is out of date
						}

						Activity.RunOnUiThread(() => {
							LoadPage();
						});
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
			);
		}

		/// <summary>
		/// Runs again each time the activity invalidates the menu, which LoadPage and the favourite
		/// toggle both do. The star reflects `_isCached` at that moment.
		/// </summary>
		public override void OnCreateOptionsMenu(global::Android.Views.IMenu menu, global::Android.Views.MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.PageDebugMenu, menu);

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

		public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
		{
			if (item.ItemId == Resource.Id.actionShare)
			{
				var sharingIntent = new Intent(global::Android.Content.Intent.ActionSend);
				sharingIntent.SetType("text/plain");
				sharingIntent.PutExtra(global::Android.Content.Intent.ExtraText, _pageUrl);
				// The game name is lower-cased and then title-cased in the current culture, so
				// "SOME GAME" becomes "Some Game". The `?.` means that before a download the
				// subject ends with a space and no title.
				sharingIntent.PutExtra(global::Android.Content.Intent.ExtraSubject, Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(Configuration.GetGame().ToLower()) + " " + _page?.title);
				StartActivity(Intent.CreateChooser(sharingIntent, "Share page to..."));
				return true;
			}
			else if (item.ItemId == Resource.Id.actionToggleFavorite)
			{
				// Does nothing until a page exists, but still returns true, so the tap counts as
				// handled.
				if (_page != null)
				{
					ThreadPool.QueueUserWorkItem((o) => 
					{ 
						// The cache is changed on a pool thread. `_isCached` changes only on the
						// UI thread and only on success, and then the menu is rebuilt so the star
						// flips.
						if (_isCached)
						{
							bool success = PageCache.RemovePage(_page);
							Activity.RunOnUiThread(() => 
								{
									if (success)
									{
										_isCached = false;
										Toast.MakeText(Activity, "Page has been removed as a favorite.", ToastLength.Short).Show();
									}
									else
									{
										Toast.MakeText(Activity, "Failed to remove page as a favorite.", ToastLength.Short).Show();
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
										Toast.MakeText(Activity, "Page has been added as a favorite.", ToastLength.Short).Show();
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
				return true;
			}
			else if (item.ItemId == Resource.Id.actionFindInPage)
			{
				ShowFindInPage();
				return true;
			}
			else if (item.ItemId == Resource.Id.actionRefresh)
			{
				// Fetches the developer CSS and JS under the names debug.css and debug.js, which
				// LoadPage links in debug mode. ClearCache(true) also drops cached disk files, so
				// the WebView rereads them. LoadPage runs without checking `_pageLoaded`.
				ThreadPool.QueueUserWorkItem(o => {
					APIHelper.DownloadCSS(Configuration.GetDeveloperCssUrl(), "debug.css");
					APIHelper.DownloadJS(Configuration.GetDeveloperJsUrl(), "debug.js");

					//Make sure activity is still set
					if (Activity != null)
					{
						Activity.RunOnUiThread(() => {
							_webView.ClearCache(true);
							LoadPage();
						});
					}
				});
				return true;
			}
			else
			{
				return base.OnOptionsItemSelected(item);
			}
        }

		/// <summary>
		/// Needs `_page` to be set. The CSS href is relative, so it resolves against the
		/// local-storage base URL given below. jQuery comes from the app assets, and the script
		/// comes from an absolute local-storage path.
		/// </summary>
		private void LoadPage()
		{
			PageActivity.SupportActionBar.Title = _page.title;

			string cssFileName = "custom.css";
			string jsFileName = "custom.js";
			bool isDebug = AndroidUtils.IsDebugMode(Activity);
			// In debug mode the page links debug.css and debug.js instead of custom.css and
			// custom.js.
			if (isDebug) {
				cssFileName = "debug.css";
				jsFileName = "debug.js";
			}

			var sb = new StringBuilder();
			sb.Append("<link href='" + cssFileName + "' type='text/css' rel='stylesheet'/>");
			sb.Append("<script src='file:///android_asset/" + "jquery.min.js" + "'></script>");
			sb.Append("<script src='file:///" + FileSystem.Current.LocalStorage.Path + "/" + jsFileName + "'></script>");
			sb.Append(_page.text.HTML);

			// A new adapter is attached on every load, so a refresh rebinds the contents list from
			// the current `_page`.
			var adapter = new CustomAdapter(_page);
			adapter.ItemClick += OnTableOfContentsItemClicked;
			PageActivity.TableOfContentsRecycler.SetAdapter(adapter);

			Activity.InvalidateOptionsMenu();
			_webView.SetWebViewClient(new CustomWebViewClient(Activity, _page.title, null));
			// The trailing slash in the base URL makes 'custom.css' resolve inside the
			// local-storage directory.
			_webView.LoadDataWithBaseURL("file:///" + FileSystem.Current.LocalStorage.Path + "/", sb.ToString(), "text/html; charset=utf-8", "base64", null);
			_pageLoaded = true;

			AnalyticsHelper.TrackView("Page/" + _page.title);
		}

		/// <summary>
		/// Assumes the host is a NavigationActivity whose drawer holds the contents list.
		/// </summary>
		private void OnTableOfContentsItemClicked(object sender, int position)
		{
			(Activity as NavigationActivity).DrawerLayout.CloseDrawer(PageActivity.TableOfContents);

			Section section = _page.sections[position];
			Logger.Info("PageFragment => OnTableOfContentsItemSelected() title: " + section.line + ", anchor: " + section.anchor);

			// A javascript: URL runs in the current document instead of navigating. Anchor "intro"
			// gives javascript:scrollAnchor('intro');.
			string scrollAnchorTo = string.Format("javascript:scrollAnchor('" + section.anchor + "');");
			_webView.LoadUrl(scrollAnchorTo);
		}

		private void OnTableOfContentsScrolled(object sender, int scrollTo)
		{
		}

		public void ShowFindInPage()
		{
		}

		/// <summary>
		/// Returns true when a find-in-page mode was open and has been asked to finish.
		/// OnDestroyActionMode then clears the field and the highlights. Returns false when no mode
		/// is open.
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

		#region ActionMode.ICallback implementation
		public bool OnCreateActionMode(ActionMode mode, global::Android.Views.IMenu menu)
		{
			// Adds a single item whose action provider is the stored find-in-page provider.
			global::Android.Views.IMenuItem actionMenuSearchItem = menu.Add(Resource.String.action_find_in_page);
			MenuItemCompat.SetActionProvider(actionMenuSearchItem, _findInPageActionProvider);

			return true;
		}

		//On click of menu item
		public bool OnActionItemClicked(ActionMode mode, global::Android.Views.IMenuItem item)
		{
			// False means this callback handles no item.
			return false;
		}

		public void OnDestroyActionMode(ActionMode mode)
		{
			//Remove highlighting from find in page search from when search action mode is closed
			_findInPageActionMode = null;
			_webView.ClearMatches();
		}

		public bool OnPrepareActionMode(ActionMode mode, global::Android.Views.IMenu menu)
		{
			// False means the menu was not changed.
			return false;
		}
		#endregion
	}
}

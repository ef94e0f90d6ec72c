/*
 * Shows an HTML table in a dialog with a zoomable WebView. The HTML and page title travel in
 * Arguments and are read in OnCreate. OnCreateView builds the toolbar and WebView, then loads at
 * once, using the same CSS, jQuery and script wrapping as the page view. A table tapped inside the
 * dialog opens another copy of this dialog on top.
 */
using Android.OS;
using Android.Views;
using Android.Webkit;
using System.Text;
using PCLStorage;
using Android.Support.V7.App;
using CommonPCL;
using Android.Widget;
using Android.Support.V7.Widget;

namespace Com.QuaviTia
{
	public class TableDialogFragment : AppCompatDialogFragment
	{
		private WebView _tableWebView;
		private string _html;
		private string _pageTitle;

		public static TableDialogFragment NewInstance(string html, string pageTitle)
		{
			// Returns null for empty HTML, so callers must check before calling Show.
			if (string.IsNullOrEmpty(html))
				return null;

			var fragment = new TableDialogFragment();
			var args = new Bundle();
			args.PutString("html", html);
			args.PutString("pageTitle", pageTitle);

			Logger.Info("New table dialog fragment!");
			fragment.Arguments = args;

			return fragment;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Both keys are required. Without them the dialog dismisses itself before any fields
			// are set.
			if (Arguments == null || !Arguments.ContainsKey("html") || !Arguments.ContainsKey("pageTitle"))
			{
				Dismiss();
				return;
			}

			HasOptionsMenu = true;
			// Uses the no-title dialog style, and the layout's own toolbar supplies the close
			// button.
			SetStyle(global::Android.Support.V7.App.AppCompatDialogFragment.StyleNoTitle, Resource.Style.Base_Theme_AppCompat_Dialog);
				
			_html = Arguments.GetString("html");
			_pageTitle = Arguments.GetString("pageTitle");
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.DialogFragmentTable, container, false);

			var toolbar = view.FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.dialogToolbar);
			toolbar.SetNavigationIcon(Resource.Drawable.ic_close_white);
			toolbar.NavigationClick += (sender, e) => { Dismiss(); };

			//Don't need to show the refresh button - at least not for now
			var refreshAction = view.FindViewById(Resource.Id.actionRefresh);
			refreshAction.Visibility = ViewStates.Gone;

			_tableWebView = view.FindViewById<WebView>(Resource.Id.webView);
			var customWebChromeClient = new CustomWebChromeClient(Activity);
			customWebChromeClient.TableClick += OnTableClicked;
			// The page title is passed on to the web view client in the same way as for the full
			// page view.
			_tableWebView.SetWebViewClient(new CustomWebViewClient(Activity, _pageTitle, null));
			_tableWebView.SetWebChromeClient(customWebChromeClient);

			//Makes table scroll bars be visible
			_tableWebView.ScrollBarStyle = global::Android.Views.ScrollbarStyles.OutsideOverlay;

			//Enable pinch to zoom
			_tableWebView.Settings.JavaScriptEnabled = true;
			// Built-in pinch zoom stays on while the on-screen zoom buttons are hidden. Overview
			// mode with a wide viewport opens the table zoomed out to fit its width.
			_tableWebView.Settings.BuiltInZoomControls = true;
			_tableWebView.Settings.DisplayZoomControls = false;
			_tableWebView.Settings.LoadWithOverviewMode = true;
			_tableWebView.Settings.UseWideViewPort = true;
			// Safe to load here because OnCreate has already set `_html` and the WebView was
			// assigned just above.
			LoadPage();

			return view;
		}

		private void OnTableClicked(object sender, string html) {
			// A nested table opens as a new dialog with the same page title, stacked over this
			// one.
			var dialog = NewInstance(html, _pageTitle);
			if (dialog != null)
				dialog.Show(FragmentManager, "table");
		}

		private void LoadPage()
		{
			string cssFileName = "custom.css";
			string jsFileName = "custom.js";
			bool isDebug = AndroidUtils.IsDebugMode(Activity);
			if (isDebug) {
				cssFileName = "debug.css";
				jsFileName = "debug.js";
			}

			var sb = new StringBuilder();
			sb.Append("<link href='" + cssFileName + "' type='text/css' rel='stylesheet'/>");
			sb.Append("<script src='file:///android_asset/" + "jquery.min.js" + "'></script>");
			sb.Append("<script src='file:///" + FileSystem.Current.LocalStorage.Path + "/" + jsFileName + "'></script>");
			sb.Append(_html);

			// The trailing slash in the base URL makes the relative stylesheet href resolve inside
			// the local-storage directory.
			_tableWebView.LoadDataWithBaseURL("file:///" + FileSystem.Current.LocalStorage.Path + "/", sb.ToString(), "text/html; charset=utf-8", "base64", null);
		}

		public override void OnPause()
		{
			base.OnPause();

			// `_tableWebView` is only set in OnCreateView, so the check covers lifecycles where no
			// view was built.
			if (_tableWebView != null)
				_tableWebView.OnPause();
		}

		public override void OnResume()
		{
			base.OnResume();

			if (_tableWebView != null)
				_tableWebView.OnResume();
		}
	}
}

/*
 * Shows the home screen as a grid built from a HomePageResponse: one header row, then the popular
 * links as single grid cells, then the other links each spanning the full width. The response is
 * passed in as JSON in the fragment arguments and restored in OnCreate. The adapter, the span
 * lookup and the click handler all index into that same object, with the header at position 0.
 * Tapping a link opens it in-app or in an external viewer. Repeated quick taps on the header
 * banner switch on a further debug mode, but only when the app already reports debug mode.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Square.Picasso;
using CommonPCL;
using Android.Support.V7.Widget;
using Android.Widget;
using CommonPCL.Models;
using Android.Content;
using Network = Android.Net;
using Newtonsoft.Json;
using Android.Content.Res;

namespace Com.QuaviTia
{
    public class HomeFragment : global::Android.Support.V4.App.Fragment
    {
        RecyclerView _recycler;
        CustomAdapter _adapter;

        HomePageResponse _homePageResponse;
        /// <summary>
        /// Start of the current three-second tap window. It stays at DateTime's default until the
        /// first banner tap, so that first tap always opens a new window.
        /// </summary>
        DateTime _lastDevClick;
        /// <summary>
        /// Banner taps counted since the window opened.
        /// </summary>
        int _devClicks;


        /// <summary>
        /// Serialising the response into the arguments Bundle lets Android recreate the fragment
        /// with the same data, since fragment arguments survive recreation while constructor
        /// parameters do not.
        /// </summary>
        public static HomeFragment NewInstance(HomePageResponse homePageResponse)
        {
            var fragment = new HomeFragment();
            var args = new Bundle();
            args.PutString("homePageJson", Newtonsoft.Json.JsonConvert.SerializeObject(homePageResponse));
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var homeJson = Arguments.GetString("homePageJson");
            _homePageResponse = JsonConvert.DeserializeObject<HomePageResponse>(homeJson);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.FragmentHome, container, false);

            // The adapter reads _homePageResponse, so OnCreate must have run before this. Handlers
            // are attached to a fresh adapter each time the view is created.
            _adapter = new CustomAdapter(_homePageResponse);
            _adapter.ItemClick += OnItemClick;
            _adapter.DebugClick += OnDebugClick;

            var columns = Resources.GetInteger(Resource.Integer.home_grid_columns);
            var layoutManager = new GridLayoutManager(Activity, columns);
            // Span sizes follow the same position layout as the adapter, so both must change
            // together if the row order changes.
            layoutManager.SetSpanSizeLookup(new CustomSpanSizeLookup(_adapter, layoutManager, _homePageResponse));

            _recycler = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recycler.AddItemDecoration(new HomeMarginDecoration(Activity));
            _recycler.HasFixedSize = true;
            _recycler.SetLayoutManager(layoutManager);
            _recycler.SetAdapter(_adapter);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Tracked in OnResume, so the view is counted each time the home screen returns to the
            // foreground, not only when it is first created.
            AnalyticsHelper.TrackView("Home");
        }

        void OnDebugClick(object sender, EventArgs e)
        {
            if (!AndroidUtils.IsDebugMode(Activity))
            {
                return;
            }

            // The window is only moved when it expires, so ten further taps must land within three
            // seconds of the tap that opened it. That makes eleven quick taps in all, after which
            // the counter restarts.
            if ((DateTime.Now - _lastDevClick).TotalSeconds > 3)
            {
                _lastDevClick = DateTime.Now;
                _devClicks = 0;
                Logger.Info("NavigationActivity => Not within 3 seconds...");
            }
            else
            {
                _devClicks++;
                if (_devClicks >= 10)
                {
                    AndroidUtils.SetDebugMode(Activity, 2);
                    _devClicks = 0;
                    Logger.Info("NavigationActivity => Ad debug mode activate!");
                }
            }
        }

        void OnItemClick(object sender, int position)
        {
            // Adapter position 0 is the header, so the position is shifted down by one. With 3
            // popular links, position 5 becomes 4, which is past the popular list and maps to
            // OtherLinks[1].
            position--;
            Link link;

            if (position < _homePageResponse.PopularLinks.Count)
            {
                link = _homePageResponse.PopularLinks[position];
            }
            else
            {
                position -= _homePageResponse.PopularLinks.Count;
                link = _homePageResponse.OtherLinks[position];
            }

            var game = APIHelper.GetGameFromURL(link.LinkURL);

            // Links on the one domain checked here whose game is not "www" open inside the app in
            // PageActivity. Any other link, including that domain's "www" game, opens externally
            // through ACTION_VIEW.
            if (game != "www" && link.LinkURL.ToLower().IndexOf("calralia.com") >= 0)
            {
                var intent = new Intent(Activity, typeof(PageActivity));
                intent.PutExtra("pageUrl", link.LinkURL);
                StartActivity(intent);
            }
            else
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetData(Network.Uri.Parse(link.LinkURL));
                StartActivity(intent);
            }

            Logger.Info("HomeFragment => OnItemClick - " + link.Title);
        }

        class CustomSpanSizeLookup : GridLayoutManager.SpanSizeLookup
        {
            HomePageResponse _homePageResponse;
            CustomAdapter _adapter;
            GridLayoutManager _manager;

            public CustomSpanSizeLookup(CustomAdapter adapter, GridLayoutManager manager, HomePageResponse response)
            {
                _adapter = adapter;
                _manager = manager;
                _homePageResponse = response;
            }

            /// <summary>
            /// With 2 columns, 3 popular links and 2 other links, position 0 spans 2 columns,
            /// positions 1 to 3 take 1 cell each, and positions 4 and 5 span the full 2 columns.
            /// </summary>
            public override int GetSpanSize(int position)
            {
                var popularCount = _homePageResponse.PopularLinks.Count;

                if (position == 0)
                {
                    return _manager.SpanCount;
                }
                else if (position <= popularCount)
                {
                    return 1;
                }
                else
                {
                    return _manager.SpanCount;
                }
            }
        }

        /// <summary>
        /// Flattens the header, popular links and other links into one position list.
        /// GetItemViewType, OnBindViewHolder and ItemCount all rely on the header being at 0 and
        /// popular links filling 1 to PopularLinks.Count.
        /// </summary>
        class CustomAdapter : RecyclerView.Adapter
        {
            private const int HeaderViewType = 0;
            private const int PopularLinkViewType = 1;
            private const int OtherLinkViewType = 2;

            public event EventHandler<int> ItemClick;
            public event EventHandler DebugClick;

            HomePageResponse _homePageResponse;

            public CustomAdapter(HomePageResponse homePageResponse)
            {
                _homePageResponse = homePageResponse;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View view;

                switch (viewType)
                {
                    case HeaderViewType:
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FragmentHomeHeader, parent, false);
                        // Holders receive the adapter's private callbacks, which raise the
                        // ItemClick and DebugClick events only when a handler is attached.
                        return new HeaderViewHolder(view, OnDebugClick);
                    case PopularLinkViewType:
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PopularLinkItem, parent, false);
                        return new PopularLinkViewHolder(view, OnClick);
                    case OtherLinkViewType:
                        view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.OtherLinkItem, parent, false);
                        return new OtherLinkViewHolder(view, OnClick);
                }
                return null;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
            {
                var viewType = GetItemViewType(position);

                HeaderViewHolder headerViewHolder;
                if (viewType == HeaderViewType)
                {
                    headerViewHolder = (HeaderViewHolder)viewHolder;
                    headerViewHolder.Title.Text = _homePageResponse.TitleText;
                    headerViewHolder.Body.Text = _homePageResponse.BodyText;

                    // The banner is a bundled drawable, so it is loaded the same way whatever the
                    // network state.
                    Picasso.With(headerViewHolder.CalraliaBanner.Context)
                        .Load(Resource.Drawable.calralia)
                        .Fit().CenterInside().Into(headerViewHolder.CalraliaBanner);

                    return;
                }

                Link link;
                PopularLinkViewHolder popularLinkViewHolder;
                if (viewType == PopularLinkViewType)
                {
                    link = _homePageResponse.PopularLinks[position - 1];
                    popularLinkViewHolder = (PopularLinkViewHolder)viewHolder;

                    // When online, NetworkPolicy.NoCache makes Picasso skip its disk cache and
                    // fetch the icon from the network again. When offline, the default policy can
                    // fall back to a cached copy.
                    if (AndroidUtils.IsNetworkAvailable(popularLinkViewHolder.Icon.Context))
                    {
                        Picasso.With(popularLinkViewHolder.Icon.Context)
                             .Load(link.ImageURL).Fit().CenterInside().NetworkPolicy(NetworkPolicy.NoCache)
                             .Into(popularLinkViewHolder.Icon);
                    }
                    else
                    {
                        Picasso.With(popularLinkViewHolder.Icon.Context)
                             .Load(link.ImageURL).Fit().CenterInside()
                             .Into(popularLinkViewHolder.Icon);
                    }

                    popularLinkViewHolder.Title.Text = link.Title;
                    return;
                }

                // Other links start after the header and all popular links, so with 3 popular
                // links position 4 gives index 0.
                var index = (position - _homePageResponse.PopularLinks.Count) - 1;

                link = _homePageResponse.OtherLinks[index];
                OtherLinkViewHolder otherLinkViewHolder = (OtherLinkViewHolder)viewHolder;

                if (AndroidUtils.IsNetworkAvailable(otherLinkViewHolder.Icon.Context))
                {
                    Picasso.With(otherLinkViewHolder.Icon.Context)
                       .Load(link.ImageURL).Fit().CenterInside().NetworkPolicy(NetworkPolicy.NoCache)
                       .Into(otherLinkViewHolder.Icon);
                }
                else
                {
                    Picasso.With(otherLinkViewHolder.Icon.Context)
                       .Load(link.ImageURL).Fit().CenterInside()
                       .Into(otherLinkViewHolder.Icon);
                }

                otherLinkViewHolder.Title.Text = link.Title;
            }

            public override int GetItemViewType(int position)
            {
                var popularCount = _homePageResponse.PopularLinks.Count;

                if (position == 0)
                {
                    return HeaderViewType;
                }
                else if (position <= popularCount)
                {
                    return PopularLinkViewType;
                }
                else
                {
                    return OtherLinkViewType;
                }
            }

            public override int ItemCount
            {
                get
                {
                    // Adds one item for the header row, so 3 popular and 2 other links give 6
                    // items.
                    return (_homePageResponse.PopularLinks.Count + _homePageResponse.OtherLinks.Count) + 1;
                }
            }

            void OnClick(int position)
            {
                if (ItemClick != null)
                {
                    ItemClick(this, position);
                }
            }

            void OnDebugClick()
            {
                if (DebugClick != null)
                {
                    DebugClick(this, null);
                }
            }
        }

        class OtherLinkViewHolder : RecyclerView.ViewHolder
        {
            public View Card;
            public ImageView Icon;
            public TextView Title;

            public OtherLinkViewHolder(View v, Action<int> listener) : base(v)
            {
                Card = v;
                Icon = v.FindViewById<ImageView>(Resource.Id.icon);
                Title = v.FindViewById<TextView>(Resource.Id.title);

                // AdapterPosition is read at tap time, not at creation, so a recycled holder
                // reports the row it currently shows.
                Card.Click += (sender, e) => listener(AdapterPosition);
            }
        }

        class PopularLinkViewHolder : RecyclerView.ViewHolder
        {
            public View Card;
            public ImageView Icon;
            public TextView Title;

            public PopularLinkViewHolder(View v, Action<int> listener) : base(v)
            {
                Card = v;
                Icon = v.FindViewById<ImageView>(Resource.Id.icon);
                Title = v.FindViewById<TextView>(Resource.Id.title);

                Card.Click += (sender, e) => listener(AdapterPosition);
            }
        }

        class HeaderViewHolder : RecyclerView.ViewHolder
        {
            public ImageView CalraliaBanner;
            public TextView Title;
            public TextView Body;

            public HeaderViewHolder(View v, Action listener) : base(v)
            {
                CalraliaBanner = v.FindViewById<ImageView>(Resource.Id.calraliaBanner);
                Title = v.FindViewById<TextView>(Resource.Id.headerTitle);
                Body = v.FindViewById<TextView>(Resource.Id.headerBody);

                // Banner taps feed the debug-mode tap counter in HomeFragment rather than opening
                // a link.
                CalraliaBanner.Click += (sender, e) => listener();
            }
        }
    }
}

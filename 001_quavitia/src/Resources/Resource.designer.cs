namespace Com.QuaviTia
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int background = 0x7f020001;
            public const int calralia = 0x7f020002;
            public const int ic_action_toggle_star = 0x7f020003;
            public const int ic_action_toggle_star_outline = 0x7f020004;
            public const int ic_close_white = 0x7f020005;
            public const int ic_menu_white = 0x7f020006;
            public const int splash = 0x7f020007;
        }

        public partial class Layout
        {
            public const int ActivityFavorites = 0x7f030001;
            public const int ActivityHome = 0x7f030002;
            public const int ActivityImageViewer = 0x7f030003;
            public const int ActivityPage = 0x7f030004;
            public const int ActivitySearch = 0x7f030005;
            public const int DialogFragmentTable = 0x7f030006;
            public const int FragmentHome = 0x7f030007;
            public const int FragmentHomeHeader = 0x7f030008;
            public const int FragmentPage = 0x7f030009;
            public const int FragmentPageDebug = 0x7f03000a;
            public const int NavigationHeader = 0x7f03000b;
            public const int NavigationListItem = 0x7f03000c;
            public const int NavigationTitleListItem = 0x7f03000d;
            public const int OtherLinkItem = 0x7f03000e;
            public const int PopularLinkItem = 0x7f03000f;
            public const int TitleListItem = 0x7f030010;
            public const int TocMenuListItem = 0x7f030011;
            public const int TocSubMenuListItem = 0x7f030012;
        }

        public partial class Color
        {
            public const int navigation_favorite_star = 0x7f040001;
        }

        public partial class Integer
        {
            public const int home_grid_columns = 0x7f050001;
        }

        public partial class String
        {
            public const int action_find_in_page = 0x7f060001;
            public const int ad_unit_id = 0x7f060002;
        }

        public partial class Style
        {
            public const int Base_Theme_AppCompat_Dialog = 0x7f070001;
        }

        public partial class Id
        {
            public const int actionFindInPage = 0x7f0a0001;
            public const int actionRefresh = 0x7f0a0002;
            public const int actionSearch = 0x7f0a0003;
            public const int actionShare = 0x7f0a0004;
            public const int actionToggleFavorite = 0x7f0a0005;
            public const int appBar = 0x7f0a0006;
            public const int backgroundImage = 0x7f0a0007;
            public const int bottomAdView = 0x7f0a0008;
            public const int calraliaBanner = 0x7f0a0009;
            public const int calraliaBannerBorder = 0x7f0a000a;
            public const int contentFrame = 0x7f0a000b;
            public const int coordinatorLayout = 0x7f0a000c;
            public const int dialogToolbar = 0x7f0a000d;
            public const int disconnectedPlaceholder = 0x7f0a000e;
            public const int disconnectedRetry = 0x7f0a000f;
            public const int disconnectedTitle = 0x7f0a0010;
            public const int drawer = 0x7f0a0011;
            public const int fab = 0x7f0a0012;
            public const int headerBody = 0x7f0a0013;
            public const int headerImage = 0x7f0a0014;
            public const int headerTitle = 0x7f0a0015;
            public const int icon = 0x7f0a0016;
            public const int image = 0x7f0a0017;
            public const int navigationHeaderTitle = 0x7f0a0018;
            public const int navigationItemIcon = 0x7f0a0019;
            public const int navigationItemTitle = 0x7f0a001a;
            public const int navigationRecycler = 0x7f0a001b;
            public const int navigationTitleIcon = 0x7f0a001c;
            public const int navigationTitleTitle = 0x7f0a001d;
            public const int nestedScrollView = 0x7f0a001e;
            public const int recyclerView = 0x7f0a001f;
            public const int searchBox = 0x7f0a0020;
            public const int tableOfContents = 0x7f0a0021;
            public const int tableOfContentsRecycler = 0x7f0a0022;
            public const int title = 0x7f0a0023;
            public const int toolbar = 0x7f0a0024;
            public const int topAdView = 0x7f0a0025;
            public const int webView = 0x7f0a0026;
        }

        public partial class Menu
        {
            public const int NavigationMenu = 0x7f0b0001;
            public const int PageDebugMenu = 0x7f0b0002;
            public const int PageMenu = 0x7f0b0003;
        }
    }
}

/*
 * Item kinds for a navigation list. Every item has a title, and the subclass alone tells apart the
 * kinds that add no data. Page links add an image URL and a page URL, and favorite pages add a
 * page URL.
 */
namespace Com.QuaviTia
{
    public class NavigationItem
    {
        public string Title { get; set; }
    }

    public class NavigationHeaderItem : NavigationItem
    {
    }

    public class NavigationTitleItem : NavigationItem
    {
    }

    public class NavigationFavoriteTitleItem : NavigationItem
    {
    }

    public class NavigationPageLinkItem : NavigationItem
    {
        public string ImageUrl { get; set; }
        public string PageUrl { get; set; }
    }

    public class NavigationFavoritePageItem : NavigationItem
    {
        public string PageUrl { get; set; }
    }

    public class NavigationViewAllFavoritesItem : NavigationItem
    {
    }
}

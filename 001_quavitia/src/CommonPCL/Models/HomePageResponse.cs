/*
 * Data classes for the home page: title and body text, two image URLs, an interstitial ad delay,
 * lists of popular and other links, and two sidebars, each a title with its links.
 */
using System.Collections.Generic;

namespace CommonPCL.Models
{
    public class HomePageResponse
    {
        public string TitleText { get; set; }
        public string BodyText { get; set; }
        public string ImageURL { get; set; }
        public string ImageLandURL { get; set; }
        public int InterstitialAdDelay { get; set; }
        public List<Link> PopularLinks { get; set; }
        public List<Link> OtherLinks { get; set; }
        public SideBar SideBar { get; set; }
        public SideBar CalraliaSideBar { get; set; }
    }

    public class SideBar
    {
        public string SidebarTitle { get; set; }
        public List<Link> SidebarLinks { get; set; }
    }
}

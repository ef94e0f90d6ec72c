/*
 * Sends analytics through Xamarin.Insights. A page view is tracked as a "View" event carrying the
 * name, and any other event is tracked under its category with an action and a label.
 */
using System.Collections.Generic;

namespace Com.QuaviTia
{
    public static class AnalyticsHelper
    {
        public static void TrackView(string name)
        {
            Xamarin.Insights.Track("View", new Dictionary<string, string> { { "Name", name } });
        }

        public static void TrackEvent(string category, string action, string label)
        {
            Xamarin.Insights.Track(category, new Dictionary<string, string> { { "Action", action }, { "Label", label } });
        }
    }
}

// Stand-in for Xamarin.Insights (analytics service): one line per event on the device log.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Xamarin
{
    public static class Insights
    {
        public static void Initialize(string apiKey, Context context, bool blockOnStartup)
        {
            Console.Error.WriteLine("Insights: initialized");
        }

        public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
        {
            Console.Error.WriteLine("Insights: " + trackIdentifier
                + (table == null ? "" : string.Concat(table.Select(t => " " + t.Key + "=" + t.Value))));
        }
    }
}

/*
 * Small Android helpers: a network check, title casing, and an integer debug mode kept in the
 * default shared preferences under one key. In that mode 0 is off, any positive value counts as
 * debug, and 2 also turns on ad debugging.
 */
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Preferences;

namespace Com.QuaviTia
{
    public static class AndroidUtils
    {
        const string KeyDebugMode = "debugMode";

        public static bool IsNetworkAvailable(Context context)
        {
            var manager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            // With no active network the info is null, which counts as offline.
            return manager.ActiveNetworkInfo?.IsConnected ?? false;
        }

        public static bool IsDebugMode(Context context)
        {
            return GetDebugMode(context) > 0;
        }

        public static bool IsAdDebugMode(Context context)
        {
            return GetDebugMode(context) == 2;
        }

        public static void SetDebugMode(Context context, int mode)
        {
            // Setting the mode that is already stored turns it off: with 2 stored,
            // SetDebugMode(context, 2) writes 0.
            if (GetDebugMode(context) == mode)
            {
                mode = 0;
            }
            // Commit writes synchronously, so the value is stored before the activity, if the
            // context is one, is recreated.
            PreferenceManager.GetDefaultSharedPreferences(context).Edit().PutInt(KeyDebugMode, mode).Commit();
            (context as Activity)?.Recreate();
        }

        public static string ToTitleCase(string text)
        {
            // Lowercasing first lets ToTitleCase change all-capital words, which it otherwise
            // leaves as they are: "IRON ORE" becomes "Iron Ore".
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
        }

        static int GetDebugMode(Context context)
        {
            return PreferenceManager.GetDefaultSharedPreferences(context).GetInt(KeyDebugMode, 0);
        }
    }
}

// Stand-in for the small Android platform types: Android.OS, Android.Net, Android.Graphics, Android.Util,
// Android.Preferences, Android.Resource and Java.Lang, as the stand-in device keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void PutString(string key, string value) { Values[key] = value; }
        public string GetString(string key) { return Values.TryGetValue(key, out var value) ? value : null; }
        public bool ContainsKey(string key) { return Values.ContainsKey(key); }
    }

    public enum BuildVersionCodes { JellyBeanMr2 = 18, M = 23 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API level 23 in this stub, whereas on Android SdkInt is the device's own
            /// level.
            /// </summary>
            public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.M;
        }
    }

    public class Handler
    {
        /// <summary>
        /// Always returns true in this stub, whereas Android's Handler returns false when its
        /// looper is quitting.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            Device.Post(action, (int)delayMillis);
            return true;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        string _uri;

        public static Uri Parse(string uriString) { return new Uri { _uri = uriString }; }
        public override string ToString() { return _uri; }
    }

    public class NetworkInfo
    {
        public bool IsConnected => Device.Network;
    }

    // Follows the stand-in device's network switch.
    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo => Device.Network ? new NetworkInfo() : null;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        internal uint Argb;
    }

    public class PorterDuff
    {
        public enum Mode { SrcIn = 5 }
    }

    public class Rect
    {
        public int Left, Top, Right, Bottom;
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        /// <summary>
        /// Always 2 in this stub, whereas on Android Density is the screen's own scale factor.
        /// </summary>
        public float Density { get; } = 2f;
    }
}

namespace Android.Preferences
{
    // Shared preferences, kept in the device's data folder so that they last across restarts.
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) { return new Preferences(); }

        class Preferences : ISharedPreferences, ISharedPreferencesEditor
        {
            public int GetInt(string key, int defValue) { return Device.Prefs.TryGetValue(key, out var value) ? value : defValue; }
            public ISharedPreferencesEditor Edit() { return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { Device.Prefs[key] = value; return this; }
            public bool Commit()
            {
                File.WriteAllLines(Device.PrefsFile, Device.Prefs.Select(p => p.Key + "=" + p.Value));
                return true;
            }
        }
    }
}

namespace Java.Lang
{
    public class IllegalStateException : Exception { }
}

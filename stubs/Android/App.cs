// Stand-in for Android.App (Activity, Application, AlertDialog, [Activity]) as the stand-in device runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        View _content;
        internal bool Resumed;
        internal readonly List<object> Dialogs = new List<object>();
        internal Android.Support.V7.View.ActionMode ActionMode;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public MenuInflater MenuInflater => new MenuInflater(this);
        internal View ContentView => _content;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        public virtual void OnBackPressed() { Finish(); }

        public void SetContentView(int layoutResId)
        {
            _content = Device.Inflate(this, layoutResId);
        }

        public View FindViewById(int id) { return _content?.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }
        public void RunOnUiThread(Action action) { Device.RunOnUiThread(action); }
        /// <summary>
        /// Does nothing; the stub builds the menu through BuildMenu whenever asked, while Android
        /// calls OnCreateOptionsMenu again.
        /// </summary>
        public void InvalidateOptionsMenu() { }

        public void Finish()
        {
            IsFinishing = true;
            Device.Finish(this);
        }

        public void Recreate() { Device.Recreate(this); }

        internal void PerformCreate()
        {
            // Always passes a null bundle, even for a recreated activity, where Android passes the
            // saved state.
            OnCreate(null);
        }

        internal virtual void PerformResume()
        {
            Resumed = true;
            OnResume();
        }

        internal virtual void PerformPause()
        {
            Resumed = false;
            OnPause();
        }

        internal virtual void PerformDestroy()
        {
            IsDestroyed = true;
            OnDestroy();
        }

        // The options menu as the activity and its fragments build it now.
        internal virtual Menu BuildMenu()
        {
            var menu = new Menu(this);
            OnCreateOptionsMenu(menu);
            return menu;
        }
    }

    public class AlertDialog : IDialogInterface
    {
        internal string Title, Message, Button;
        internal EventHandler<DialogClickEventArgs> Handler;
        internal Activity Owner;

        public void Dismiss() { Owner.Dialogs.Remove(this); }

        public class Builder
        {
            readonly AlertDialog _dialog = new AlertDialog();

            /// <summary>
            /// Casts the context, so a context that is not an Activity throws InvalidCastException;
            /// Android's builder accepts any Context.
            /// </summary>
            public Builder(Context context) { _dialog.Owner = (Activity)context; }
            public Builder SetTitle(string title) { _dialog.Title = title; return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            /// <summary>
            /// Ignores the flag, unlike Android, where it decides whether back or an outside tap
            /// cancels the dialog.
            /// </summary>
            public Builder SetCancelable(bool cancelable) { return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Button = text;
                _dialog.Handler = handler;
                return this;
            }

            public AlertDialog Show()
            {
                _dialog.Owner.Dialogs.Add(_dialog);
                return _dialog;
            }
        }
    }
}

namespace Android.Content
{
    public interface IDialogInterface
    {
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs { }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        ClearTask = 0x8000
    }

    public abstract class Context
    {
        public const string ConnectivityService = "connectivity";

        public Android.Content.Res.Resources Resources { get; } = Android.Content.Res.Resources.System;

        public string GetString(int resId) { return Device.Value("String", resId); }
        public virtual void StartActivity(Intent intent) { Device.StartActivity(intent); }

        public object GetSystemService(string name)
        {
            // Any service other than connectivity gives null, unlike Android, which returns the
            // named system service.
            return name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        string _action, _type;
        Android.Net.Uri _data;
        Intent _target;
        internal Type Component;

        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action) { _action = action; }

        public Bundle Extras { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            Extras = Extras ?? new Bundle();
            Extras.PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name) { return Extras?.GetString(name); }
        public Intent SetData(Android.Net.Uri data) { _data = data; return this; }
        public Intent SetType(string type) { _type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent("chooser \"" + title + "\"") { _target = target };
        }

        internal string Describe()
        {
            var text = _action + (_data != null ? " " + _data : "") + (_type != null ? " " + _type : "");
            if (Extras != null)
                text += string.Concat(Extras.Values.Select(e => " [" + e.Key + "=" + e.Value + "]"));
            return _target != null ? text + ": " + _target.Describe() : text;
        }
    }

    public interface ISharedPreferences
    {
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        bool Commit();
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleTask = 2 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Portrait = 1, Sensor = 4 }
}

namespace Android.Content.Res
{
    public enum Orientation { Portrait = 1, Landscape = 2 }

    public class Configuration
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public class Resources
    {
        internal static readonly Resources System = new Resources();

        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public int GetInteger(int id) { return int.Parse(Device.Value("Integer", id)); }

        public Android.Graphics.Color GetColor(int id)
        {
            var hex = Device.Value("Color", id).TrimStart('#');
            // Only six- and eight-digit forms are handled; #RGB and #ARGB, which Android expands,
            // are read as plain hex numbers.
            return new Android.Graphics.Color { Argb = Convert.ToUInt32(hex.Length == 6 ? "FF" + hex : hex, 16) };
        }
    }
}

// Stand-in device: the Android platform's side of the stand-in (activity stack, the UI thread, resources, network).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android
{
    internal static class Device
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<string> Outside = new List<string>();
        internal static readonly Dictionary<string, int> Prefs = new Dictionary<string, int>();
        internal static string PrefsFile;
        internal static string Toast;
        internal static object Interstitial;
        internal static bool Network = true;
        internal static int UiThread;
        internal static List<Type> ResourceTypes = new List<Type>();
        internal static string ResourceDir;

        static readonly Queue<Action> _queue = new Queue<Action>();
        static readonly List<KeyValuePair<DateTime, Action>> _delayed = new List<KeyValuePair<DateTime, Action>>();
        static IWebProxy _onlineProxy;
        static Dictionary<string, Type> _viewTypes;

        internal static Activity Top => Stack.Count > 0 ? Stack[Stack.Count - 1] : null;

        #region UI thread

        /// <summary>
        /// Delayed actions run only once the immediate queue is empty, whereas Android's message
        /// queue runs them by due time among later posts.
        /// </summary>
        internal static void Post(Action action, int delay = 0)
        {
            lock (_queue)
            {
                if (delay > 0)
                    _delayed.Add(new KeyValuePair<DateTime, Action>(DateTime.Now.AddMilliseconds(delay), action));
                else
                    _queue.Enqueue(action);
            }
        }

        internal static void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread.ManagedThreadId == UiThread)
                action();
            else
                Post(action);
        }

        static Action Next()
        {
            lock (_queue)
            {
                if (_queue.Count > 0)
                    return _queue.Dequeue();
                var due = _delayed.OrderBy(d => d.Key).FirstOrDefault(d => d.Key <= DateTime.Now);
                if (due.Value == null)
                    return null;
                _delayed.Remove(due);
                return due.Value;
            }
        }

        internal static int BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int available, out _);
            return max - available;
        }

        // Runs the UI thread until it and the background work have been quiet for a while. The baseline is the count of
        // busy workers taken before the command, so that work the command started counts however soon it is picked up.
        internal static void Settle(int baseline)
        {
            UiThread = Thread.CurrentThread.ManagedThreadId;
            int quiet = 0;
            var deadline = DateTime.Now.AddSeconds(30);
            while (quiet < 10 && DateTime.Now < deadline)
            {
                var action = Next();
                if (action != null)
                {
                    action();
                    quiet = 0;
                    continue;
                }
                bool busy;
                lock (_queue)
                    busy = _delayed.Count > 0 || ThreadPool.PendingWorkItemCount > 0 || BusyWorkers() > baseline;
                quiet = busy ? 0 : quiet + 1;
                Thread.Sleep(10);
            }
        }

        #endregion

        #region Network

        internal static void SetNetwork(bool on)
        {
            if (on == Network)
                return;
            Network = on;
            if (!on)
            {
                _onlineProxy = HttpClient.DefaultProxy;
                // A proxy on a closed port of this machine: every request of the app fails, as with no network.
                HttpClient.DefaultProxy = new WebProxy("http://localhost:1");
            }
            else
            {
                HttpClient.DefaultProxy = _onlineProxy;
            }
        }

        #endregion

        #region Activities

        internal static void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                // Implicit intents are only recorded in Outside; Android would hand them to
                // another app, or throw ActivityNotFoundException when none matches.
                Outside.Add(intent.Describe());
                return;
            }
            var attribute = intent.Component.GetCustomAttribute<ActivityAttribute>(false);
            if (attribute == null)
                throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.Component.FullName
                    + "; have you declared this activity in your AndroidManifest.xml?");
            Post(() =>
            {
                // Only ClearTask is honoured; ClearTop and NewTask are ignored, unlike Android.
                if ((intent.Flags & ActivityFlags.ClearTask) != 0)
                {
                    while (Stack.Count > 0)
                        Remove(Top);
                }
                var existing = attribute.LaunchMode == Android.Content.PM.LaunchMode.SingleTask
                    ? Stack.FirstOrDefault(a => a.GetType() == intent.Component) : null;
                // The existing activity is resumed without receiving the new intent, where Android
                // delivers it through onNewIntent.
                if (existing != null)
                {
                    Top.PerformPause();
                    while (Top != existing)
                        Remove(Top);
                    existing.PerformResume();
                    return;
                }
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                Launch(activity, Stack.Count);
            });
        }

        internal static void Launch(Activity activity, int index)
        {
            if (Top != null && Top.Resumed)
                Top.PerformPause();
            Stack.Insert(index, activity);
            activity.PerformCreate();
            if (activity == Top && !activity.IsFinishing)
                activity.PerformResume();
        }

        internal static void Finish(Activity activity)
        {
            Post(() =>
            {
                if (!Stack.Contains(activity))
                    return;
                bool wasTop = activity == Top;
                Remove(activity);
                if (wasTop && Top != null)
                    Top.PerformResume();
            });
        }

        internal static void Recreate(Activity activity)
        {
            Post(() =>
            {
                int index = Stack.IndexOf(activity);
                if (index < 0)
                    return;
                Remove(activity);
                // The old instance's state is neither saved nor passed on, unlike Android's
                // recreate.
                var fresh = (Activity)Activator.CreateInstance(activity.GetType());
                fresh.Intent = activity.Intent;
                Launch(fresh, index);
            });
        }

        static void Remove(Activity activity)
        {
            // Pause then destroy only; there is no stop step as in Android.
            if (activity.Resumed)
                activity.PerformPause();
            Stack.Remove(activity);
            activity.PerformDestroy();
        }

        #endregion

        #region Resources

        internal static string ResourceName(string kind, int id)
        {
            foreach (var type in ResourceTypes)
            {
                var field = type.GetNestedType(kind)?.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id);
                if (field != null)
                    return field.Name;
            }
            return null;
        }

        internal static int ResourceId(string kind, string name)
        {
            foreach (var type in ResourceTypes)
            {
                var field = type.GetNestedType(kind)?.GetField(name);
                if (field != null)
                    return (int)field.GetValue(null);
            }
            return 0;
        }

        internal static XElement Load(string folder, string kind, int id)
        {
            var name = ResourceName(kind, id) ?? throw new InvalidOperationException("Resource not found: " + kind + " " + id);
            var path = Directory.GetFiles(Path.Combine(ResourceDir, folder), name + ".*").First();
            return XDocument.Load(path).Root;
        }

        internal static string Value(string kind, int id)
        {
            var name = ResourceName(kind, id);
            // A missing value throws InvalidOperationException from First, where Android throws
            // Resources.NotFoundException.
            return Directory.GetFiles(Path.Combine(ResourceDir, "values"), "*.xml")
                .SelectMany(f => XDocument.Load(f).Root.Elements())
                .First(e => e.Name.LocalName == kind.ToLower() && (string)e.Attribute("name") == name).Value;
        }

        internal static string Attr(XElement element, string name)
        {
            return (string)element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
        }

        internal static View Inflate(Context context, int layout)
        {
            return Create(context, Load("layout", "Layout", layout));
        }

        static View Create(Context context, XElement element)
        {
            if (_viewTypes == null)
            {
                _viewTypes = typeof(View).Assembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t))
                    .ToDictionary(t => t.Name);
            }
            var tag = element.Name.LocalName;
            // Unknown tags become a plain ViewGroup instead of failing as Android's inflater does.
            // Only id, visibility gone, layout_gravity and text are read; other attributes are
            // dropped.
            if (!_viewTypes.TryGetValue(tag.Substring(tag.LastIndexOf('.') + 1), out var type))
                type = typeof(ViewGroup);
            var view = (View)Activator.CreateInstance(type, context);
            var id = Attr(element, "id");
            if (id != null)
                view.Id = ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            if (Attr(element, "visibility") == "gone")
                view.Visibility = ViewStates.Gone;
            view.LayoutGravity = Attr(element, "layout_gravity");
            var text = Attr(element, "text");
            if (text != null && view is Android.Widget.TextView textView)
                textView.Text = text.StartsWith("@string/") ? Value("String", ResourceId("String", text.Substring(8))) : text;
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(context, child));
            return view;
        }

        #endregion
    }
}

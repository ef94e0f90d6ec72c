// Stand-in device runner: installs the built app, launches its MainLauncher activity, then reads one typed command a
// line and prints the screen once the UI thread and background work have settled.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Text.RegularExpressions;
using Android;
using Android.App;
using Android.Content;
using Android.Gms.Ads.DoubleClick;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace StandIn
{
    public static class Runner
    {
        public static void Main(string[] args)
        {
            var run = Start(args[0], args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "minecraft-wiki-device"),
                args.Length < 3 || args[2] != "offline");
            Console.Write(run("screen"));
            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
                Console.Write(run(line));
        }

        public static Func<string, string> Start(string appPath, string dataDir, bool online)
        {
            Device.SetNetwork(online);
            appPath = Path.GetFullPath(appPath);
            var context = AssemblyLoadContext.GetLoadContext(typeof(Runner).Assembly);
            context.Resolving += (c, name) =>
            {
                var path = Path.Combine(Path.GetDirectoryName(appPath), name.Name + ".dll");
                return File.Exists(path) ? c.LoadFromAssemblyPath(path) : null;
            };
            var app = context.LoadFromAssemblyPath(appPath);
            Directory.CreateDirectory(dataDir);
            PCLStorage.FileSystem.Current.LocalStorage.Path = dataDir;
            Device.PrefsFile = Path.Combine(dataDir, "shared_prefs.txt");
            foreach (var line in File.Exists(Device.PrefsFile) ? File.ReadAllLines(Device.PrefsFile) : new string[0])
                Device.Prefs[line.Split('=')[0]] = int.Parse(line.Split('=')[1]);
            foreach (var name in app.GetReferencedAssemblies().Prepend(app.GetName()))
            {
                var type = context.LoadFromAssemblyName(name).GetTypes()
                    .FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                if (type != null)
                {
                    Device.ResourceTypes.Add(type);
                    Device.ResourceDir = Path.Combine(Path.GetDirectoryName(type.Assembly.Location), "Resources");
                }
            }
            var main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Device.StartActivity(new Intent(Application.Context, main));
            return command =>
            {
                try
                {
                    int baseline = Device.BusyWorkers();
                    Device.Settle(baseline);
                    Do(command.Trim().Split(' ', 3));
                    Device.Settle(baseline);
                }
                catch (ArgumentException e) when (e.TargetSite.DeclaringType == typeof(Runner))
                {
                    return e.Message + "\n";
                }
                catch (Exception e)
                {
                    return "crash: " + e + "\n";
                }
                return Screen();
            };
        }

        #region Commands

        static void Do(string[] words)
        {
            var top = Device.Top;
            switch (words[0])
            {
                case "screen":
                    break;
                case "tap":
                case "longtap":
                    Tap(words, words[0] == "longtap");
                    break;
                case "home":
                    top.OnOptionsItemSelected(new MenuItem { ItemId = Android.Resource.Id.Home });
                    break;
                case "menu":
                    top.OnOptionsItemSelected(top.BuildMenu().FindItem(Device.ResourceId("Id", words[1]))
                        ?? throw new ArgumentException("no such menu item on the screen: " + words[1]));
                    break;
                case "type":
                    ((EditText)Find(words[1])).Text = words.Length > 2 ? words[2] : "";
                    break;
                case "link":
                    WebView().Tap(words[1]);
                    break;
                case "script":
                    WebView().ChromeClient.OnConsoleMessage(new ConsoleMessage(string.Join(" ", words.Skip(1))));
                    break;
                case "back":
                    Back(top);
                    break;
                case "network":
                    Device.SetNetwork(words[1] == "on");
                    break;
                default:
                    throw new ArgumentException("unknown command: " + words[0]);
            }
        }

        static void Tap(string[] words, bool longTap)
        {
            var dialog = Device.Top.Dialogs.LastOrDefault() as AlertDialog;
            if (dialog != null && dialog.Button == words[1])
            {
                dialog.Handler(dialog, new DialogClickEventArgs());
                return;
            }
            var view = Find(words[1]) ?? throw new ArgumentException("no such view on the screen: " + words[1]);
            if (view is Toolbar toolbar)
                toolbar.Navigate();
            else if (words.Length > 2)
                Flatten(((RecyclerView)view).Children[int.Parse(words[2])]).First(v => v.Tap(longTap));
            else
                view.Tap(longTap);
        }

        static void Back(Activity top)
        {
            if (top.ActionMode != null)
                top.ActionMode.Finish();
            else if (Device.Interstitial != null)
                ((PublisherInterstitialAd)Device.Interstitial).Close();
            else if (top.Dialogs.LastOrDefault() is DialogFragment fragment)
                fragment.Dismiss();
            else if (top.Dialogs.LastOrDefault() is AlertDialog dialog)
                dialog.Dismiss();
            else if (Flatten(top.ContentView).OfType<DrawerLayout>().FirstOrDefault(d => d.Open.Count > 0) is DrawerLayout drawer)
                drawer.CloseDrawers();
            else
                top.OnBackPressed();
        }

        // The views a person sees: the top dialog's, else the activity's, and the action mode's.
        static View Find(string name)
        {
            var top = Device.Top;
            int id = Device.ResourceId("Id", name);
            var modeViews = top.ActionMode?.Menu.Items.Select(i => i.ActionView) ?? Enumerable.Empty<View>();
            return Flatten(Root(top)).Concat(modeViews).FirstOrDefault(v => v?.Id == id && id != 0);
        }

        static View Root(Activity top)
        {
            return (top.Dialogs.LastOrDefault() as Fragment)?.View ?? top.ContentView;
        }

        static WebView WebView()
        {
            return Flatten(Root(Device.Top)).OfType<WebView>().First();
        }

        static System.Collections.Generic.IEnumerable<View> Flatten(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible || Closed(view))
                yield break;
            yield return view;
            if (view is ViewGroup group)
            {
                foreach (var child in group.Children.SelectMany(Flatten))
                    yield return child;
            }
        }

        static bool Closed(View view)
        {
            return view.Parent is DrawerLayout drawer && view.LayoutGravity != null && !drawer.Open.Contains(view);
        }

        #endregion

        #region Screen

        static string Screen()
        {
            var screen = new StringBuilder();
            var top = Device.Top;
            if (top == null)
            {
                screen.AppendLine("(no activity: the app has closed)");
            }
            else
            {
                screen.AppendLine("== " + top.GetType().Name);
                var items = top.BuildMenu().Items.Select(i => Device.ResourceName("Id", i.ItemId) + " \"" + i.Title + "\""
                    + (i.Icon != null ? " [" + i.Icon + "]" : ""));
                screen.AppendLine("menu: " + string.Join(" | ", items));
                Describe(top.ContentView, screen, "");
                foreach (var dialog in top.Dialogs)
                {
                    if (dialog is AlertDialog alert)
                        screen.AppendLine("dialog: " + alert.Title + " - " + alert.Message + " [" + alert.Button + "]");
                    else
                        screen.AppendLine("dialog: " + dialog.GetType().Name);
                    Describe((dialog as Fragment)?.View, screen, "  ");
                }
                if (top.ActionMode != null)
                {
                    foreach (var item in top.ActionMode.Menu.Items)
                        screen.AppendLine("action mode: " + item.Title + (item.ActionView is EditText box ? " [" + box.Text + "]" : ""));
                }
            }
            if (Device.Interstitial != null)
                screen.AppendLine("interstitial ad: " + ((PublisherInterstitialAd)Device.Interstitial).Request.Describe());
            if (Device.Toast != null)
                screen.AppendLine("toast: " + Device.Toast);
            foreach (var intent in Device.Outside)
                screen.AppendLine("opened outside the app: " + intent);
            Device.Toast = null;
            Device.Outside.Clear();
            return screen.ToString();
        }

        static void Describe(View view, StringBuilder screen, string indent)
        {
            if (view == null || view.Visibility != ViewStates.Visible || Closed(view))
                return;
            if (view.Parent is DrawerLayout && view.LayoutGravity != null)
            {
                screen.AppendLine(indent + "drawer " + view.LayoutGravity + " open:");
                indent += "  ";
            }
            var name = view.Id != 0 ? Device.ResourceName("Id", view.Id) : null;
            var text = Text(view);
            if (name != null && text != null)
                screen.AppendLine(indent + name + ": " + text);
            if (view is RecyclerView list)
            {
                for (int i = 0; i < list.Children.Count; i++)
                {
                    var parts = Flatten(list.Children[i]).Select(v => v is ImageView image ? image.Source : Text(v)).Where(t => !string.IsNullOrEmpty(t));
                    screen.AppendLine(indent + "  " + name + "[" + i + "]: " + string.Join(" | ", parts));
                }
            }
            else if (view is ViewGroup group)
            {
                foreach (var child in group.Children)
                    Describe(child, screen, indent);
            }
            if (view is WebView web && web.Html != null)
            {
                var refs = Regex.Matches(web.Html, "<(?:link|script)[^>]*(?:href|src)='([^']*)'").Select(m => m.Groups[1].Value);
                var links = Regex.Matches(web.Html, "<a [^>]*href=\"([^\"]*)\"").Select(m => m.Groups[1].Value);
                var words = Regex.Replace(web.Text, @"\s+", " ").Trim();
                screen.AppendLine(indent + "  head: " + string.Join(", ", refs));
                screen.AppendLine(indent + "  text: " + words.Substring(0, Math.Min(words.Length, 100)));
                screen.AppendLine(indent + "  links: " + string.Join(", ", links));
                if (web.LastScript != null)
                    screen.AppendLine(indent + "  script: " + web.LastScript);
                if (web.Matches != null)
                    screen.AppendLine(indent + "  matches: " + web.Matches);
            }
        }

        static string Text(View view)
        {
            switch (view)
            {
                case WebView web:
                    return web.Html != null ? "page of " + web.Html.Length + " chars, base " + web.BaseUrl : "at " + web.Url;
                case EditText box:
                    return "[" + box.Text + "]";
                case TextView label:
                    return label.Text;
                case ImageView image:
                    return image.Source == null ? null
                        : image.Source + (image.Image == null ? " (not loaded)" : " (" + image.Image.Length + " bytes)");
                case Toolbar toolbar:
                    return toolbar.Title;
                case PublisherAdView ad:
                    return "blank ad; " + ad.Request?.Describe();
                case NestedScrollView scroll:
                    return "scrolled to " + scroll.ScrollY;
                case RecyclerView list:
                    return list.Children.Count + " items";
                default:
                    return null;
            }
        }

        #endregion
    }
}

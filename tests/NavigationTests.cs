/*
 * Checks search, the navigation drawer, the debug modes and the interstitial ad through Phone
 * commands, matching the text of its Screen and Log. Debug mode is toggled by three long taps on
 * the drawer's home row, through a helper that first waits out the timing window. The debug screen
 * is reached by eleven banner taps while debug mode is on. The interstitial test runs the app
 * again against a copy of the server data with the ad delay set to 0.
 */
using System.IO;
using Xunit;

namespace Tests
{
    // Search, the drawer, the debug modes and the interstitial ad.
    public class NavigationTests
    {
        [Fact]
        public void SearchListsMatchingPagesThatOpenAndAnEmptyQueryAsksNothing()
        {
            var phone = new Phone();

            Assert.Contains("== SearchActivity", phone.Do("menu actionSearch"));
            phone.Do("type searchBox pickaxe");
            Assert.Contains("recyclerView[0]: Pickaxe\n", phone.Screen);
            // The stub lists title matches first, so Pickaxe leads the 4 pages whose title or text
            // contains the query.
            Assert.Contains("recyclerView: 4 items", phone.Screen);
            Assert.Contains("toolbar: Pickaxe\n", phone.Do("tap recyclerView 0"));

            phone.Do("back");
            phone.Do("network off");
            // An empty query gives no rows and, as the log shows, makes no SearchPages call, even
            // with the network off.
            Assert.Contains("recyclerView: 0 items", phone.Do("type searchBox "));
            Assert.DoesNotContain("SearchPages", phone.Log.ToString());
        }

        [Fact]
        public void DrawerGoesHomeAndOpensSidebarLinks()
        {
            var phone = new Phone();
            phone.Do("tap recyclerView 1");

            Assert.Contains("drawer start open:", phone.Do("home"));
            // With no favourites, drawer row 2 is Crafting and row 6 is the Contact sidebar link,
            // which opens in the browser.
            Assert.Contains("toolbar: Crafting\n", phone.Do("tap navigationRecycler 2"));
            phone.Do("home");
            Assert.Contains("opened outside the app: android.intent.action.VIEW http://www.calralia.com/Contact", phone.Do("tap navigationRecycler 6"));

            phone.Do("home");
            Assert.Contains("== HomeActivity", phone.Do("tap navigationRecycler 0"));
            // Row 0 brings back the home screen, and back from there closes the app, so the page
            // opened earlier is not left behind it.
            Assert.Contains("(no activity: the app has closed)", phone.Do("back"));
        }

        // The first long tap more than 4 seconds after the last starts the count
        static void LongTapHomeThreeTimes(Phone phone)
        {
            // Waiting 4.1 seconds clears the window even when a previous run has just ended, so
            // each call counts its own three taps.
            System.Threading.Thread.Sleep(4100);
            for (int i = 0; i < 3; i++)
            {
                phone.Do("home");
                phone.Do("longtap navigationRecycler 0");
            }
        }

        [Fact]
        public void ThreeLongTapsOnHomeToggleDebugModeOnlyOnTheHomeScreen()
        {
            var phone = new Phone();
            phone.Do("tap recyclerView 1");
            // Long taps on home with the drawer open over a page do not toggle debug mode, so no
            // debug.css is written.
            LongTapHomeThreeTimes(phone);
            phone.Do("back");
            Assert.False(File.Exists(Path.Combine(phone.DataDir, "debug.css")));

            LongTapHomeThreeTimes(phone);
            // From the home screen the same taps turn debug mode on and write debug.js into
            // DataDir, and pages then load debug.css and debug.js in place of the custom sources.
            Assert.True(File.Exists(Path.Combine(phone.DataDir, "debug.js")));
            Assert.Contains("head: debug.css, file:///android_asset/jquery.min.js, file:///" + phone.DataDir + "/debug.js\n",
                phone.Do("tap recyclerView 1"));

            phone.Do("back");
            LongTapHomeThreeTimes(phone);
            // A third run from the home screen turns debug mode off again.
            Assert.Contains("head: custom.css,", phone.Do("tap recyclerView 1"));
        }

        [Fact]
        public void ElevenBannerTapsInDebugModeOpenPagesInTheDebugScreenWhoseRefreshDownloadsTheDebugSources()
        {
            var phone = new Phone();
            for (int i = 0; i < 11; i++)
            {
                phone.Do("tap calraliaBanner");
            }
            // Outside debug mode, eleven banner taps change nothing: the page has no Refresh item.
            Assert.DoesNotContain("actionRefresh", phone.Do("tap recyclerView 1"));

            phone.Do("back");
            LongTapHomeThreeTimes(phone);
            for (int i = 0; i < 11; i++)
            {
                phone.Do("tap calraliaBanner");
            }
            phone.Do("tap recyclerView 1");
            Assert.Contains("menu: actionSearch \"Search\" | actionShare \"Share\" | actionToggleFavorite \"Add to Favorites\" "
                + "[ic_action_toggle_star_outline] | actionRefresh \"Refresh\"\n", phone.Screen);
            // The debug screen adds Refresh and shows no top ad.
            Assert.DoesNotContain("topAdView", phone.Screen);

            File.Delete(Path.Combine(phone.DataDir, "debug.css"));
            // With debug.css deleted, an anchor link keeps the view on a file URL.
            Assert.Contains("webView: at file://%23Uses\n", phone.Do("link //%23Uses"));
            phone.Do("menu actionRefresh");
            // Refresh downloads debug.css again, and the head still refers to it.
            Assert.True(File.Exists(Path.Combine(phone.DataDir, "debug.css")));
            Assert.Contains("  head: debug.css,", phone.Screen);
        }

        [Fact]
        public void InterstitialShowsOnAPageOnceItsDelayHasPassed()
        {
            var phone = new Phone();
            // The served data sets InterstitialAdDelay to 1, and no interstitial shows on the
            // first page.
            Assert.DoesNotContain("interstitial ad", phone.Do("tap recyclerView 1"));
            Assert.Contains("Insights: View Name=Home", phone.Log.ToString());

            var data = Directory.CreateTempSubdirectory().FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(data, Path.GetRelativePath(Path.Combine(System.AppContext.BaseDirectory, "data"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                // Every data file is copied with the delay text rewritten to 0, and a Phone
                // pointed at this copy shows the interstitial on the first page opened.
                File.WriteAllText(copy, File.ReadAllText(file).Replace("\"InterstitialAdDelay\": 1", "\"InterstitialAdDelay\": 0"));
            }
            phone = new Phone(serverData: data);
            Assert.DoesNotContain("interstitial ad", phone.Screen);
            Assert.Contains("interstitial ad: pos=interstitial, dfp=minecraft", phone.Do("tap recyclerView 1"));
            Assert.Contains("Interstitial ad opened.", phone.Log.ToString());
            // Back closes the ad, and the log records it.
            Assert.DoesNotContain("interstitial ad", phone.Do("back"));
            Assert.Contains("Interstitial ad closed.", phone.Log.ToString());
        }
    }
}

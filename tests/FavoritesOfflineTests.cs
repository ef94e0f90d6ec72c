/*
 * Checks favourites and the app without a network by driving it through a Phone's text commands,
 * such as taps, menu items, links and network switches, and then matching the text of its Screen
 * and Log. Favourites are expected in the drawer as the newest three plus a "View all
 * favorites..." row, and in FavoritesActivity as a full list. After a restart over the same
 * DataDir, the offline tests expect saved copies of the home response and of favourite pages.
 * Where nothing is saved, they expect a disconnected view with a retry button.
 */
using Xunit;

namespace Tests
{
    // Favourites, and the app without a network.
    public class FavoritesOfflineTests
    {
        [Fact]
        public void FavoriteIsAddedListedOpenedAndRemoved()
        {
            var phone = new Phone();
            // Row 1 of the home list opens the Diamond page, as the later assertions show.
            phone.Do("tap recyclerView 1");

            phone.Do("menu actionToggleFavorite");
            Assert.Contains("toast: Page has been added as a favorite.", phone.Screen);
            Assert.Contains("actionToggleFavorite \"Remove from Favorites\" [ic_action_toggle_star]", phone.Screen);
            phone.Do("home");
            // With one favourite, drawer row 1 is the section header, row 2 is the favourite and
            // row 3 links to the full list.
            Assert.Contains("navigationRecycler[1]: @drawable/ic_action_toggle_star | Recent Favorites\n"
                + "    navigationRecycler[2]: Diamond\n    navigationRecycler[3]: View all favorites...\n", phone.Screen);

            phone.Do("tap navigationRecycler 3");
            Assert.Contains("== FavoritesActivity\nmenu: \nrecyclerView: 1 items\n  recyclerView[0]: Diamond\n", phone.Screen);
            Assert.Contains("toolbar: Diamond\n", phone.Do("tap recyclerView 0"));
            phone.Do("menu actionToggleFavorite");
            Assert.Contains("toast: Page has been removed as a favorite.", phone.Screen);
            Assert.Contains("actionToggleFavorite \"Add to Favorites\" [ic_action_toggle_star_outline]", phone.Screen);
            // Once no favourites are left, the drawer section is gone.
            Assert.DoesNotContain("Recent Favorites", phone.Do("home"));
        }

        [Fact]
        public void DrawerShowsTheNewestThreeFavoritesAndAReopenedOneBecomesNewest()
        {
            var phone = new Phone();
            phone.Do("tap recyclerView 1");
            phone.Do("menu actionToggleFavorite");
            // Diamond was favourited first and then these three, so the drawer lists the newest
            // three, newest first, and leaves Diamond out; row 5 becomes the full-list link.
            foreach (var page in new[] { "/Pickaxe", "/Crafting", "/Diamond_Ore" })
            {
                phone.Do("link " + page);
                phone.Do("menu actionToggleFavorite");
            }
            phone.Do("home");
            Assert.Contains("[2]: Diamond Ore\n    navigationRecycler[3]: Crafting\n    navigationRecycler[4]: Pickaxe\n"
                + "    navigationRecycler[5]: View all favorites...\n", phone.Screen);

            // The saved copy of a favourite opened online is refreshed, which makes it the newest
            phone.Do("link /Diamond");
            phone.Do("home");
            phone.Do("tap navigationRecycler 5");
            // The full list runs oldest first, and Diamond, reopened online, has moved from first
            // to last.
            Assert.Contains("recyclerView: 4 items\n  recyclerView[0]: Pickaxe\n  recyclerView[1]: Crafting\n"
                + "  recyclerView[2]: Diamond Ore\n  recyclerView[3]: Diamond\n", phone.Screen);
        }

        [Fact]
        public void AfterARestartOfflineHomeAndFavoritesComeFromTheirSavedCopies()
        {
            var first = new Phone();
            first.Do("tap recyclerView 1");
            first.Do("menu actionToggleFavorite");

            // A second Phone over the first one's DataDir, started offline, stands for a restart
            // without a network.
            var phone = new Phone(first.DataDir, online: false);
            Assert.Contains("recyclerView[1]: http://minecraft.calralia.com/images/Diamond.png | Diamond\n", phone.Screen);
            Assert.Contains("dialog: No Connection Detected - We were unable to connect to the internet.", phone.Screen);
            // Tapping OK dismisses the dialog.
            Assert.DoesNotContain("dialog:", phone.Do("tap OK"));
            phone.Do("home");
            // Drawer row 2 is the favourite saved by the first Phone, and its page text comes from
            // the saved copy.
            phone.Do("tap navigationRecycler 2");
            Assert.Contains("toolbar: Diamond\n", phone.Screen);
            Assert.Contains("text: Diamonds are rare minerals", phone.Screen);
        }

        [Fact]
        public void WithoutASavedHomeTheAppWaitsForTheNetworkAndRetries()
        {
            var phone = new Phone(online: false);
            Assert.Contains("disconnectedTitle: Minecraft Wiki needs an internet connection to get started.", phone.Screen);
            Assert.DoesNotContain("recyclerView", phone.Screen);
            // Downloading the custom stylesheet is still attempted while offline.
            Assert.Contains("APIHelper => Download - https://minecraft.calralia.com/app/custom.css", phone.Log.ToString());

            phone.Do("network on");
            phone.Do("tap disconnectedRetry");
            Assert.DoesNotContain("disconnectedTitle", phone.Screen);
            // After a retry with the network back, the home list appears.
            Assert.Contains("recyclerView[0]: @drawable/calralia | Minecraft Wiki", phone.Screen);
        }

        [Fact]
        public void APageFromSearchOpensBeforeTheHomeResponseHasCome()
        {
            var phone = new Phone(online: false);
            // The network is on, but no home response has been fetched because no retry was
            // tapped; search still opens a page.
            phone.Do("network on");
            phone.Do("menu actionSearch");
            phone.Do("type searchBox diamond");
            Assert.Contains("toolbar: Diamond\n", phone.Do("tap recyclerView 1"));
        }

        [Fact]
        public void PageNotSavedWaitsForTheNetworkAndAMissingPageCloses()
        {
            var phone = new Phone();
            phone.Do("network off");
            // Row 2 is Diamond Ore, which was never saved, so the page waits for the network while
            // sharing still offers its URL.
            phone.Do("tap recyclerView 2");
            Assert.Contains("disconnectedTitle: Unable to load this page because of internet related complications", phone.Screen);
            Assert.Contains("chooser \"Share page to...\": android.intent.action.SEND text/plain "
                + "[android.intent.extra.TEXT=http://minecraft.calralia.com/Diamond_Ore]", phone.Do("menu actionShare"));

            phone.Do("network on");
            phone.Do("tap disconnectedRetry");
            Assert.Contains("toolbar: Diamond Ore\n", phone.Screen);
            Assert.DoesNotContain("disconnectedTitle", phone.Screen);

            // Emerald does not exist on the server, so a toast shows and the Diamond Ore page
            // stays open.
            phone.Do("link /Emerald");
            Assert.Contains("toast: Page could not be loaded.", phone.Screen);
            Assert.Contains("toolbar: Diamond Ore\n", phone.Screen);
        }
    }
}

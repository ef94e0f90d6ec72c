/*
 * Checks opening pages from home and what a page screen offers: its head and ads, anchors, the
 * table of contents, in-page links, table dialogs, sharing and find in page. Most tests start from
 * OpenDiamond, which taps home row 1 to reach the Diamond page, and then match the Phone's Screen
 * and Log text after each command.
 */
using Xunit;

namespace Tests
{
    // From home to a page and what a page offers.
    public class PageTests
    {
        static Phone OpenDiamond()
        {
            var phone = new Phone();
            phone.Do("tap recyclerView 1");
            return phone;
        }

        [Fact]
        public void HomeLinksOpenGamePagesInTheAppAndOtherSitesInTheBrowser()
        {
            var phone = new Phone();

            Assert.Contains("opened outside the app: android.intent.action.VIEW http://www.calralia.com/About", phone.Do("tap recyclerView 6"));
            Assert.Contains("opened outside the app: android.intent.action.VIEW http://www.minecraft.net/", phone.Do("tap recyclerView 7"));
            // Outside links open in the browser while the app's own screen stays, and a game page
            // link in row 3 opens PageActivity.
            Assert.Contains("== MainActivity", phone.Screen);
            Assert.Contains("== PageActivity", phone.Do("tap recyclerView 3"));
            Assert.Contains("toolbar: Crafting\n", phone.Screen);
        }

        [Fact]
        public void PageShowsItsHtmlAfterTheCustomSourcesWithAdsAndScrollsToTheUrlsAnchor()
        {
            var phone = OpenDiamond();

            Assert.Contains("toolbar: Diamond\n", phone.Screen);
            // The page loads with DataDir as its base and puts custom.css first, then the bundled
            // jQuery, then custom.js from DataDir, ahead of the page text.
            Assert.Contains(" chars, base file:///" + phone.DataDir + "/\n"
                + "  head: custom.css, file:///android_asset/jquery.min.js, file:///" + phone.DataDir + "/custom.js\n"
                + "  text: Diamonds are rare minerals", phone.Screen);
            Assert.Contains("topAdView: blank ad; pos=atf, dfp=minecraft", phone.Screen);
            Assert.Contains("bottomAdView: blank ad; pos=btf, dfp=minecraft", phone.Screen);
            // The URL has no anchor, so no scroll script runs; home row 5 links to the Uses
            // section of Diamond and does run one.
            Assert.DoesNotContain("script:", phone.Screen);
            Assert.Contains("Insights: View Name=Page/Diamond", phone.Log.ToString());

            phone.Do("back");
            Assert.Contains("  script: javascript:scrollAnchor('Uses');", phone.Do("tap recyclerView 5"));
        }

        [Fact]
        public void TableOfContentsScrollsToTheEscapedAnchorAndTheScriptScrollsThePage()
        {
            var phone = OpenDiamond();

            phone.Do("tap fab");
            // The table of contents shows one "number - heading" row per section; row 4 is
            // External links.
            Assert.Contains("drawer end open:\n  tableOfContentsRecycler: 5 items\n    tableOfContentsRecycler[0]: 1 - Obtaining\n"
                + "    tableOfContentsRecycler[1]: 1.1 - Mining\n", phone.Screen);
            phone.Do("tap tableOfContentsRecycler 4");
            Assert.DoesNotContain("drawer end open", phone.Screen);
            Assert.Contains("script: javascript:scrollAnchor('External\\u005flinks');", phone.Screen);
            Assert.Contains("Insights: Click Action=TOC Label=DiamondExternal_links", phone.Log.ToString());

            // (100 + 30) * density 2 + the top banner's 100
            Assert.Contains("nestedScrollView: scrolled to 360", phone.Do("script scroll:100"));
        }

        [Fact]
        public void LinksInAPageGoToPagesImagesAnchorsAndTheBrowser()
        {
            var phone = OpenDiamond();

            Assert.Contains("toolbar: Pickaxe\n", phone.Do("link /Pickaxe"));
            phone.Do("back");
            // A File: link opens the image viewer with the URL from the stub's imageinfo answer
            // and the image's size in bytes.
            phone.Do("link /File:Diamond.png");
            Assert.Contains("== ImageViewerActivity\nmenu: \ntitle: Diamond\nimage: https://minecraft.calralia.com/images/Diamond.png (67 bytes)", phone.Screen);
            phone.Do("back");
            // %23 is an encoded #, so this link is an anchor on the current page and scrolls
            // instead of navigating.
            Assert.Contains("script: javascript:scrollAnchor('Uses');", phone.Do("link //%23Uses"));
            Assert.Contains("opened outside the app: android.intent.action.VIEW http://www.minecraft.net/", phone.Do("link http://www.minecraft.net/"));
            // After the outside link, the Diamond page is still shown.
            Assert.Contains("toolbar: Diamond\n", phone.Screen);
        }

        [Fact]
        public void TableMessageOpensTheTableInADialogThatCloses()
        {
            var phone = OpenDiamond();

            phone.Do("script table:<table><tr><td>Pickaxe</td></tr></table>");
            Assert.Contains("dialog: TableDialogFragment\n  webView: page of", phone.Screen);
            Assert.Contains("    head: custom.css, file:///android_asset/jquery.min.js, file:///" + phone.DataDir + "/custom.js\n"
                + "    text: Pickaxe\n", phone.Screen);
            phone.Do("script table:<table><tr><td>Iron</td></tr></table>");
            Assert.Contains("text: Iron\n", phone.Screen);
            // A second table message while the dialog is open adds a second dialog instead of
            // replacing the first, and two toolbar taps close both.
            Assert.Equal(2, phone.Screen.Split("dialog: TableDialogFragment").Length - 1);

            phone.Do("tap dialogToolbar");
            phone.Do("tap dialogToolbar");
            Assert.DoesNotContain("dialog:", phone.Screen);
        }

        [Fact]
        public void ShareOpensAChooserWithTheUrlAndTitle()
        {
            var phone = OpenDiamond();

            // The subject joins the capitalised game name with the page title.
            Assert.Contains("opened outside the app: chooser \"Share page to...\": android.intent.action.SEND text/plain "
                + "[android.intent.extra.TEXT=http://minecraft.calralia.com/Diamond] [android.intent.extra.SUBJECT=Minecraft Diamond]",
                phone.Do("menu actionShare"));
            Assert.Contains("Insights: Click Action=Share Label=Diamond", phone.Log.ToString());
        }

        [Fact]
        public void FindInPageCountsMatchesWhileTypingAndClearsThemOnClose()
        {
            var phone = OpenDiamond();

            Assert.Contains("action mode: Find in page []", phone.Do("menu actionFindInPage"));
            // Matches are counted as the query is typed and recounted when it changes; back ends
            // the action mode and clears them.
            Assert.Contains("matches: 10\n", phone.Do("type searchBox diamond"));
            Assert.Contains("matches: 1\n", phone.Do("type searchBox lava"));
            phone.Do("back");
            Assert.DoesNotContain("matches:", phone.Screen);
            Assert.DoesNotContain("action mode", phone.Screen);
        }
    }
}

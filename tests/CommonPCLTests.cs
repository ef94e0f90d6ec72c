// Tests of CommonPCL's rules, through the Calralia server replacement (stubs/Wiki) on loopback, reached as the HTTP proxy.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using CommonPCL;
using CommonPCL.Models;
using Microsoft.AspNetCore.Builder;
using PCLStorage;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running beside other test collections,
    /// because each test here swaps process-wide state: HttpClient.DefaultProxy, the shared
    /// LocalStorage path and the static PageCache.
    /// </summary>
    [CollectionDefinition("CommonPCL", DisableParallelization = true)]
    public class CommonPCLCollection
    {
    }

    [Collection("CommonPCL")]
    public sealed class CommonPCLTests : IDisposable
    {
        /// <summary>
        /// The URL is https, so requests for it go through the stub's CONNECT tunnel to its TLS
        /// endpoint.
        /// </summary>
        const string Home = "https://minecraft.calralia.com/app/home.json";
        /// <summary>
        /// Field initializers run before the constructor body, so these two hold the proxy and
        /// storage path that were in force before the test, and Dispose puts them back.
        /// </summary>
        readonly IWebProxy _proxy = HttpClient.DefaultProxy;
        readonly string _storage = FileSystem.Current.LocalStorage.Path;
        readonly WebApplication _server;
        readonly WebProxy _online;

        public CommonPCLTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own server on a
            // fresh loopback port and an empty storage folder, and nothing saved by one test is
            // seen by the next.
            var port = FreePort();
            _server = Wiki.Server.Start(port, Path.Combine(AppContext.BaseDirectory, "data"));
            _online = new WebProxy("http://127.0.0.1:" + port);
            HttpClient.DefaultProxy = _online;
            FileSystem.Current.LocalStorage.Path = Directory.CreateTempSubdirectory().FullName;
            PageCache.Initialize(new Configuration());
        }

        public void Dispose()
        {
            // Waits for the server to stop before the proxy and path are restored.
            _server.DisposeAsync().AsTask().Wait();
            HttpClient.DefaultProxy = _proxy;
            FileSystem.Current.LocalStorage.Path = _storage;
        }

        [Fact]
        public void PageUrlsGoToGameAndTitleAndBack()
        {
            // Spaces and underscores in a title give the same URL, and GetPageUrl gives http even
            // though the stub also answers over https.
            Assert.Equal("http://minecraft.calralia.com/Diamond_Ore", APIHelper.GetPageUrl("minecraft", "Diamond Ore"));
            Assert.Equal("http://minecraft.calralia.com/Diamond_Ore", APIHelper.GetPageUrl("minecraft", "Diamond_Ore"));
            Assert.Equal("minecraft", APIHelper.GetGameFromURL("http://minecraft.calralia.com/Diamond_Ore#Mining"));
            Assert.Equal("www", APIHelper.GetGameFromURL("http://www.calralia.com/About"));
            // The #Mining fragment is dropped and underscores turn back into spaces, so the last
            // line checks a full round trip.
            Assert.Equal("Diamond Ore", APIHelper.GetPageFromURL("http://minecraft.calralia.com/Diamond_Ore#Mining"));
            Assert.Equal("Diamond Ore", APIHelper.GetPageFromURL(APIHelper.GetPageUrl("minecraft", "Diamond Ore")));
        }

        [Fact]
        public void GetPageParsesSectionsAndFailsOnAMissingPage()
        {
            // The #Breaking fragment does not affect the lookup. The numbers come from the stub's
            // Sections over the page's headings: Generation (h2) gives 1, Overworld (h3) gives
            // 1.1, Breaking (h2) resets the h3 count and gives 2, and Fortune gives 2.1.
            Assert.True(APIHelper.GetPage("http://minecraft.calralia.com/Diamond_Ore#Breaking", out var page));
            Assert.Equal("Diamond Ore", page.title);
            Assert.Contains("<table", page.text.HTML);
            Assert.Equal("1 Generation, 1.1 Overworld, 2 Breaking, 2.1 Fortune",
                string.Join(", ", page.sections.Select(s => s.number + " " + s.line)));
            // The stub answers a missing page with a missingtitle error, and GetPage is expected
            // to return false and set page to null.
            Assert.False(APIHelper.GetPage("http://minecraft.calralia.com/Emerald", out page));
            Assert.Null(page);
        }

        [Fact]
        public void GetPageOfflineGivesTheSavedCopyOnly()
        {
            Assert.True(APIHelper.GetPage("http://minecraft.calralia.com/Diamond", out var page));
            PageCache.SavePage(page);
            GoOffline();
            // Offline, the saved copy comes back whole with its sections, where index 3 is Uses,
            // and the #Uses fragment does not change the lookup.
            Assert.True(APIHelper.GetPage("http://minecraft.calralia.com/Diamond#Uses", out var saved));
            Assert.Equal(page.text.HTML, saved.text.HTML);
            Assert.Equal("Uses", saved.sections[3].anchor);
            // A page that was never saved gives false while offline.
            Assert.False(APIHelper.GetPage("http://minecraft.calralia.com/Pickaxe", out saved));
        }

        [Fact]
        public void HomePageResponseFallsBackToTheKeptCopy()
        {
            // The storage folder is new, so no copy is kept yet and the first offline call fails
            // with a null response.
            GoOffline();
            Assert.False(APIHelper.GetHomePageResponse(Home, out var response));
            Assert.Null(response);
            HttpClient.DefaultProxy = _online;
            Assert.True(APIHelper.GetHomePageResponse(Home, out response));
            Assert.Equal(4, response.PopularLinks.Count);
            GoOffline();
            // The copy kept from the online call is served offline, sidebar links included.
            Assert.True(APIHelper.GetHomePageResponse(Home, out var kept));
            Assert.Equal(response.TitleText, kept.TitleText);
            Assert.Equal("http://www.calralia.com/Contact", kept.CalraliaSideBar.SidebarLinks[1].LinkURL);
        }

        [Fact]
        public void PageCacheKeepsSavingOrder()
        {
            // A is saved twice, and the expected order B C A shows that saving again moves the
            // page to the end instead of adding a second entry.
            foreach (var title in new[] { "A", "B", "C", "A" })
            {
                Assert.True(PageCache.SavePage(new Page { title = title }));
            }
            Assert.Equal("B C A", string.Join(" ", PageCache.GetSavedPages().Select(p => p.title)));
            Assert.True(PageCache.RemovePage(new Page { title = "C" }));
            // Removing a page that is no longer saved returns false.
            Assert.False(PageCache.RemovePage(new Page { title = "C" }));
            Assert.False(PageCache.IsPageCached(new Page { title = "C" }));
            Assert.True(PageCache.IsPageCached(new Page { title = "B" }));
            Assert.Equal("B A", string.Join(" ", PageCache.GetSavedPages().Select(p => p.title)));
        }

        [Fact]
        public void DownloadsSearchAndImagesComeFromTheWiki()
        {
            APIHelper.DownloadJS("https://minecraft.calralia.com/app/custom.js", "custom.js");
            // The script is written into LocalStorage under the given file name.
            Assert.Contains("function scrollAnchor", File.ReadAllText(Path.Combine(FileSystem.Current.LocalStorage.Path, "custom.js")));
            // LAVA matches the text of the Diamond page but no title, and the stub's match ignores
            // case.
            Assert.True(APIHelper.SearchPages("minecraft", "LAVA", out var titles));
            Assert.Equal(new[] { "Diamond" }, titles);
            Assert.True(APIHelper.GetImageUrl("minecraft", "File:Diamond.png", out var url));
            // The stub builds image URLs from the request's own scheme and host, so a request made
            // over https gives an https URL.
            Assert.Equal("https://minecraft.calralia.com/images/Diamond.png", url);
            // The stub has no Emerald.png and answers with a "missing" page keyed "-1".
            Assert.False(APIHelper.GetImageUrl("minecraft", "File:Emerald.png", out url));
        }

        /// <summary>
        /// Port 0 makes the OS pick a free port, which is released before it is returned; the
        /// caller then binds it for the server or leaves it unbound for GoOffline.
        /// </summary>
        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void GoOffline()
        {
            // Nothing listens on this fresh port, so connections through the proxy are refused and
            // every request fails as it would with no network.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
        }

        /// <summary>
        /// Points the cache at the game and the Home URL; every other override returns null.
        /// </summary>
        class Configuration : BaseConfiguration
        {
            public override string GetGame() => "minecraft";
            public override string GetHomeJsonUrl() => Home;
            public override string GetCustomCssUrl() => null;
            public override string GetCustomJsUrl() => null;
            public override string GetDeveloperCssUrl() => null;
            public override string GetDeveloperJsUrl() => null;
            public override string[] GetDFPName() => null;
            public override string[] GetATFTargeting() => null;
            public override string[] GetBTFTargeting() => null;
            public override string[] GetInterstitialTargeting() => null;
        }
    }
}

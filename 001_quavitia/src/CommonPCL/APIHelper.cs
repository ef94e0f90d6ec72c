/*
 * Talks to the per-game subdomains of calralia.com. It builds and parses page URLs, queries each
 * site's api.php with JSON output, and saves the home JSON and style and script files into local
 * storage. Every request goes through Get, which blocks the calling thread for up to ten seconds.
 * Failures are logged and turned into a false or null result. GetPage then falls back to
 * PageCache's saved copy, and GetHomePageResponse falls back to the last home.json written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using CommonPCL.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PCLStorage;

namespace CommonPCL
{
    public static class APIHelper
    {
        public static string GetPageUrl(string game, string page)
        {
            return "http://" + game + ".calralia.com/" + page.Replace(' ', '_');
        }

        public static string GetGameFromURL(string url)
        {
            return new Uri(url).Host.Split('.')[0];
        }

        /// <summary>
        /// Reverses GetPageUrl: the leading slash is dropped, percent escapes are decoded and
        /// underscores become spaces, so "/Iron_Ore" gives "Iron Ore".
        /// </summary>
        public static string GetPageFromURL(string url)
        {
            return Uri.UnescapeDataString(new Uri(url).AbsolutePath.TrimStart('/')).Replace('_', ' ');
        }

        /// <summary>
        /// Returns true when page holds the parsed text and sections, either downloaded or, after
        /// an exception, taken from the saved copy. An error reply from the API throws nothing: it
        /// yields a null page and a warning, with no cache fallback.
        /// </summary>
        public static bool GetPage(string pageUrl, out Page page)
        {
            var game = GetGameFromURL(pageUrl);
            var title = GetPageFromURL(pageUrl);
            try
            {
                var json = Api(game, "action=parse&prop=text|sections&page=" + Uri.EscapeDataString(title));
                page = json["parse"]?.ToObject<Page>();
                if (page == null)
                {
                    Logger.Warn("APIHelper => GetPage - " + title + ": " + json["error"]?["info"]);
                }
            }
            catch (Exception e)
            {
                Logger.Error("APIHelper => GetPage - " + title + " not downloaded, trying the saved copy.", e);
                page = PageCache.GetSavedPage(game, title);
            }
            return page != null;
        }

        /// <summary>
        /// Each successful download is also written to home.json, so a later failure can show the
        /// last good response. If no kept file exists, response is null and the result is false.
        /// </summary>
        public static bool GetHomePageResponse(string url, out HomePageResponse response)
        {
            var file = Path.Combine(FileSystem.Current.LocalStorage.Path, "home.json");
            try
            {
                var json = Get(url);
                response = JsonConvert.DeserializeObject<HomePageResponse>(json);
                // The folder is created first because WriteAllText does not create missing
                // directories.
                Directory.CreateDirectory(FileSystem.Current.LocalStorage.Path);
                File.WriteAllText(file, json);
            }
            catch (Exception e)
            {
                Logger.Error("APIHelper => GetHomePageResponse - download failed, using the kept copy if any.", e);
                response = File.Exists(file) ? JsonConvert.DeserializeObject<HomePageResponse>(File.ReadAllText(file)) : null;
            }
            return response != null;
        }

        /// <summary>
        /// DownloadCSS and DownloadJS both just save the fetched text under fileName. Errors are
        /// logged and not reported to the caller.
        /// </summary>
        public static void DownloadCSS(string url, string fileName)
        {
            Download(url, fileName);
        }

        public static void DownloadJS(string url, string fileName)
        {
            Download(url, fileName);
        }

        /// <summary>
        /// On success titles holds the hit titles in the API's order. Any failure gives null and
        /// false, including a reply with no query.search, which makes the indexer chain throw.
        /// </summary>
        public static bool SearchPages(string game, string query, out List<string> titles)
        {
            try
            {
                var json = Api(game, "action=query&list=search&srsearch=" + Uri.EscapeDataString(query));
                titles = json["query"]["search"].Select(r => (string)r["title"]).ToList();
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("APIHelper => SearchPages - " + query, e);
                titles = null;
                return false;
            }
        }

        public static bool GetImageUrl(string game, string imageName, out string imageUrl)
        {
            try
            {
                var json = Api(game, "action=query&prop=imageinfo&iiprop=url&titles=" + Uri.EscapeDataString(imageName));
                // pages is keyed by page id, so the value of its first property is used. A title
                // with no imageinfo gives null and so false.
                imageUrl = (string)json["query"]["pages"].First().First()["imageinfo"]?[0]?["url"];
            }
            catch (Exception e)
            {
                Logger.Error("APIHelper => GetImageUrl - " + imageName, e);
                imageUrl = null;
            }
            return imageUrl != null;
        }

        static void Download(string url, string fileName)
        {
            try
            {
                var text = Get(url);
                Directory.CreateDirectory(FileSystem.Current.LocalStorage.Path);
                File.WriteAllText(Path.Combine(FileSystem.Current.LocalStorage.Path, fileName), text);
            }
            catch (Exception e)
            {
                Logger.Error("APIHelper => Download - " + url, e);
            }
        }

        /// <summary>
        /// The query is appended after format=json, so callers pass it without a leading ampersand
        /// and escape their own values.
        /// </summary>
        static JObject Api(string game, string query)
        {
            return JObject.Parse(Get("https://" + game + ".calralia.com/api.php?format=json&" + query));
        }

        static string Get(string url)
        {
            // A client per call, so that the HttpClient.DefaultProxy of the moment is used
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
            {
                // GetResult rethrows the request's own exception rather than an
                // AggregateException, and the callers' catch blocks log it.
                return client.GetStringAsync(url).GetAwaiter().GetResult();
            }
        }
    }
}

/*
 * Initialize must run first: it stores the game name that every later path is built from, and it
 * creates that folder. SavePage writes the page JSON, then moves the title to the end of the order
 * file, so a page saved again becomes the newest. RemovePage drops the title, then deletes the
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonPCL.Models;
using Newtonsoft.Json;
using PCLStorage;

namespace CommonPCL
{
    // Saved pages: a folder per game under local storage, a JSON file per page and an "order" file of titles, oldest first
    public static class PageCache
    {
        static string _game;

        public static void Initialize(BaseConfiguration configuration)
        {
            _game = configuration.GetGame();
            Directory.CreateDirectory(Folder(_game));
        }

        public static List<Page> GetSavedPages()
        {
            // A title whose file is gone gives a null entry in the list, not a skipped one.
            return Order().Select(t => GetSavedPage(_game, t)).ToList();
        }

        public static bool IsPageCached(Page page)
        {
            return Order().Contains(page.title);
        }

        public static bool SavePage(Page page)
        {
            try
            {
                // If writing the page fails, the order file is left untouched and false is
                // returned.
                File.WriteAllText(FileOf(_game, page.title), JsonConvert.SerializeObject(page));
                var order = Order();
                order.Remove(page.title);
                order.Add(page.title);
                File.WriteAllLines(OrderFile, order);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("PageCache => SavePage - " + page.title, e);
                return false;
            }
        }

        public static bool RemovePage(Page page)
        {
            var order = Order();
            // An unknown title returns false and deletes nothing.
            if (!order.Remove(page.title))
            {
                return false;
            }
            File.WriteAllLines(OrderFile, order);
            File.Delete(FileOf(_game, page.title));
            return true;
        }

        internal static Page GetSavedPage(string game, string title)
        {
            var file = FileOf(game, title);
            return File.Exists(file) ? JsonConvert.DeserializeObject<Page>(File.ReadAllText(file)) : null;
        }

        static string OrderFile => Path.Combine(Folder(_game), "order");

        static List<string> Order()
        {
            return File.Exists(OrderFile) ? File.ReadAllLines(OrderFile).ToList() : new List<string>();
        }

        static string Folder(string game)
        {
            return Path.Combine(FileSystem.Current.LocalStorage.Path, game);
        }

        static string FileOf(string game, string title)
        {
            // Escaping keeps each title a single file name: "A/B" becomes "A%2FB.json", not a
            // subfolder.
            return Path.Combine(Folder(game), Uri.EscapeDataString(title) + ".json");
        }
    }
}

/*
 * Keeps one shared configuration: Initialize stores it in a static field that any code can then
 * read, as PageFragment does for ad targeting and sharing.
 */
using CommonPCL;
using Android.App;

namespace Com.QuaviTia
{
    public sealed class Library
    {
        private static readonly Library _Instance = new Library();
        public static BaseConfiguration Configuration;


        public static Library Instance
        {
            get { return _Instance; }
        }

        public static void Initialize(BaseConfiguration configuration)
        {
            Configuration = configuration;
        }
    }
}

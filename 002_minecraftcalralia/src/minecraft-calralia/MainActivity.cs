/*
 * Launcher activity that registers a configuration with the shared library and starts Xamarin
 * Insights before running the inherited HomeActivity startup.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;

using Com.QuaviTia;

using CommonPCL;

namespace Com.Calralia.Minecraftwiki
{
	[Activity (MainLauncher = true)]
	public class MainActivity : HomeActivity
	{
        protected override void OnCreate (Bundle savedInstanceState)
        {
            // Done before base.OnCreate, so any use of Library during the inherited startup finds
            // this configuration in place.
            Library.Initialize (new MinecraftConfiguration ());

            Xamarin.Insights.Initialize("YOUR_INSIGHTS_API_KEY", Application.Context, false);

            base.OnCreate (savedInstanceState);
        }
	}
}

/*
 * Configures the shared code for the minecraft wiki: the game name that becomes the
 * minecraft.calralia.com subdomain, the home, style and script files under its /app/ folder, and
 * the two-element string arrays returned by GetDFPName and the targeting getters.
 */
using CommonPCL;

namespace Com.Calralia.Minecraftwiki
{
    public class MinecraftConfiguration : BaseConfiguration
    {
        const string AppUrl = "https://minecraft.calralia.com/app/";

        public override string GetGame() => "minecraft";
        public override string GetHomeJsonUrl() => AppUrl + "home.json";
        public override string GetCustomCssUrl() => AppUrl + "custom.css";
        public override string GetCustomJsUrl() => AppUrl + "custom.js";
        public override string GetDeveloperCssUrl() => AppUrl + "debug.css";
        public override string GetDeveloperJsUrl() => AppUrl + "debug.js";
        /// <summary>
        /// Each call builds a new array, so a caller can change its copy without affecting later
        /// calls.
        /// </summary>
        public override string[] GetDFPName() => new[] { "dfp", "minecraft" };
        public override string[] GetATFTargeting() => new[] { "pos", "atf" };
        public override string[] GetBTFTargeting() => new[] { "pos", "btf" };
        public override string[] GetInterstitialTargeting() => new[] { "pos", "interstitial" };
    }
}

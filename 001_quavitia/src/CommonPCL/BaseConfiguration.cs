/*
 * Abstract per-game settings: the game name, which PageCache uses as its storage folder, URLs for
 * the home JSON and for custom and developer CSS and JavaScript, and ad targeting string arrays.
 */
namespace CommonPCL
{
    public abstract class BaseConfiguration
    {
        public abstract string GetGame();
        public abstract string GetHomeJsonUrl();
        public abstract string GetCustomCssUrl();
        public abstract string GetCustomJsUrl();
        public abstract string GetDeveloperCssUrl();
        public abstract string GetDeveloperJsUrl();

        // Each a {key, value} pair of ad targeting
        public abstract string[] GetDFPName();
        public abstract string[] GetATFTargeting();
        public abstract string[] GetBTFTargeting();
        public abstract string[] GetInterstitialTargeting();
    }
}

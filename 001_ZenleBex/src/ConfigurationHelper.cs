/*
 * Computes the config.json path under the app data directory, the same path Configuration uses.
 */
using Android.Widget;
using Xamarin.Essentials;

namespace ZenleBex
{
    public class ConfigurationHelper
    {
        public static void SaveConfig()
        {
            var path = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "config.json");
        }
    }
}

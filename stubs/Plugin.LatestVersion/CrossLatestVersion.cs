// Stand-in for the Xam.Plugin.LatestVersion package: only the installed app's version.
using System.Reflection;
using Xamarin.Forms;

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static LatestVersionImplementation Current { get; } = new LatestVersionImplementation();
    }

    public class LatestVersionImplementation
    {
        /// <summary>Version of the current Xamarin.Forms Application's assembly, else of the entry assembly.</summary>
        public string InstalledVersionNumber =>
            (Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly())?.GetName().Version?.ToString();
    }
}

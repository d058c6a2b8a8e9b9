/*
 * Loads installer icons embedded in the assembly as PNG byte arrays and returns a fixed relative
 * path for the splash screen image. Each public icon getter passes its file name to one shared
 * helper, which builds the manifest resource name, opens the embedded stream and reads it whole.
 * No state is kept, so every call reads the resource again.
 */
using System.IO;
using System.Reflection;
using CymeNia.Common.Annotations;

namespace CymeNia.UniversalInstaller.Resources
{
    public interface IUniversalInstallerResourcesManager
    {
        byte[] GetConnectorIcon();
        byte[] GetConciergeLinkIcon();
        byte[] GetTimeTrackerIcon();
        byte[] GetKeyLinkIcon();
        string GetSplashScreenImagePath();
    }

    [UsedImplicitly]
    public class UniversalInstallerResourcesManager : IUniversalInstallerResourcesManager
    {
        private const string ApplicationIconsPath = "CymeNia.UniversalInstaller.Resources.ApplicationIcons";
        private const string ConnectorIconName = "ConnectorIcon_48x48.png";
        private const string ConciergeLinkIconName = "ConciergeLinkIcon_48x48.png";
        private const string TimeTrackerIconName = "TimeTrackerIcon_48x48.png";
        private const string KeyLinkIconName = "KeyLinkIcon_48x48.png";
        /// <summary>
        /// Unlike the icon names, this uses a folder with a forward slash and is never looked up
        /// among manifest resources.
        /// </summary>
        private const string SplashScreenName = "Images/Splashscreen.png";

        public byte[] GetConnectorIcon()
        {
            return GetApplicationIcon(ConnectorIconName);
        }

        public byte[] GetConciergeLinkIcon()
        {
            return GetApplicationIcon(ConciergeLinkIconName);
        }

        public byte[] GetTimeTrackerIcon()
        {
            return GetApplicationIcon(TimeTrackerIconName);
        }

        public byte[] GetKeyLinkIcon()
        {
            return GetApplicationIcon(KeyLinkIconName);
        }
        
        public string GetSplashScreenImagePath()
        {
            // Returns the constant unchanged; nothing here checks that the file exists.
            return SplashScreenName;
        }

        /// <summary>
        /// Shared by the four icon getters, with no caching between calls.
        /// </summary>
        private static byte[] GetApplicationIcon(string iconName)
        {
            // Manifest resource names join the namespace, folder and file with dots, e.g.
            // "CymeNia.UniversalInstaller.Resources.ApplicationIcons.ConnectorIcon_48x48.png";
            // renaming or moving an icon breaks lookup.
            var iconPath = $"{ApplicationIconsPath}.{iconName}";

            // An unknown name yields a null stream, so the BinaryReader constructor throws
            // ArgumentNullException.
            using (var stream = typeof(UniversalInstallerResourcesManager).Assembly.GetManifestResourceStream(iconPath))
            {
                using (var reader = new BinaryReader(stream))
                {
                    // The int cast holds only for resources under 2 GB; the whole length is read
                    // in one call.
                    return reader.ReadBytes((int)stream.Length);
                }
            }
        }
    }
}

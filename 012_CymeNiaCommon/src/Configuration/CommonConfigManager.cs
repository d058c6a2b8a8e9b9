/*
 * Exposes application-wide values from the generated Settings.Default store through two
 * interfaces. Each getter reads the store on every call, so nothing is cached here, and only
 * IsConfigUpgradeRequired can be written.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.Properties;

namespace CymeNia.Common.Configuration
{
    [UsedImplicitly]
    public class CommonConfigManager : ICommonConfigManager, IConfigurationUpdaterSettings
    {
        public string ApplicationName
        {
            get { return Settings.Default.ApplicationName; }
        }

        public string PublisherName
        {
            get { return Settings.Default.PublisherName; }
        }

        public string AppDataDirectory
        {
            get { return Settings.Default.AppDataDirectory; }
        }

        public TimeSpan DownloadCacheExpiration
        {
            get { return Settings.Default.DownloadCacheExpiration; }
        }

        public long LowDiskSpaceLimitBytes
        {
            get { return Settings.Default.LowDiskSpaceLimitBytes; }
        }

        public long CriticalLowDiskSpaceLimitBytes
        {
            get { return Settings.Default.CriticalLowDiskSpaceLimitBytes; }
        }

        public bool IsConfigUpgradeRequired
        {
            get { return Settings.Default.IsConfigUpgradeRequired; }
            // Save runs right after the assignment, so every set writes the flag to the settings
            // file at once instead of waiting for a later save.
            set
            {
                Settings.Default.IsConfigUpgradeRequired = value;
                Settings.Default.Save();
            }
        }
    }
}

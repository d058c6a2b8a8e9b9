using System;

namespace CymeNia.Common.Configuration
{
    public interface ICommonConfigManager
    {
        string ApplicationName { get; }

        string PublisherName { get; }

        string AppDataDirectory { get; }

        TimeSpan DownloadCacheExpiration { get; }

        long LowDiskSpaceLimitBytes { get; }

        long CriticalLowDiskSpaceLimitBytes { get; }
    }
}

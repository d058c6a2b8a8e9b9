/*
 * Immutable result of an update check: whether an update exists, whether it is critical, and which
 * version it is. The constructor is private, so the two factory methods are the only way to build
 * one. As a result, a "not available" result always has IsCritical false and a null Version.
 */
namespace CymeNia.Deployment
{
    using System;

    public class ApplicationUpdateInfo
    {
        public bool IsUpdateAvailable { get; }

        public bool IsCritical { get; }

        /// <summary>
        /// Null when no update is available.
        /// </summary>
        public Version Version { get; }

        private ApplicationUpdateInfo(bool isUpdateAvailable, bool isCritical, Version version)
        {
            IsUpdateAvailable = isUpdateAvailable;
            IsCritical = isCritical;
            Version = version;
        }

        public static ApplicationUpdateInfo CreateUpdateNotAvailable()
        {
            return new ApplicationUpdateInfo(false, false, null);
        }

        public static ApplicationUpdateInfo CreateUpdateAvailable(bool isCritical, Version version)
        {
            return new ApplicationUpdateInfo(true, isCritical, version);
        }
    }
}

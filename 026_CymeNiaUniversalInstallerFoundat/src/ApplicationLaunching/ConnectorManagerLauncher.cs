/*
 * Starts the Connector manager executable through the launcher's non-admin launch. The path is
 * resolved lazily on each launch call.
 */
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using System;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationLaunching
{
    public class ConnectorManagerLauncher : IApplicationLauncher
    {
        private const string ConnectorLaunchArguments = "-showUi";

        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;
        private readonly Func<string> _appPathResolver;

        public ConnectorManagerLauncher(Func<string> appPathResolver, ILauncher launcher, IFileManager fileManager)
        {
            _launcher = launcher;
            _fileManager = fileManager;
            _appPathResolver = appPathResolver;
        }

        public bool LaunchApplication()
        {
            var appFilePath = _appPathResolver();

            // If the resolved file is absent, the method returns false and the launcher is never
            // called. Otherwise, it returns whatever LaunchAsNonAdmin reports.
            return _fileManager.FileExists(appFilePath) && _launcher.LaunchAsNonAdmin(appFilePath);
        }
    }
}

/*
 * Starts an installed application whose executable path is worked out only at launch time by a
 * supplied resolver.
 */
using CymeNia.Common.Annotations;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using System;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationLaunching
{
    [UsedImplicitly]
    public class ApplicationLauncher : IApplicationLauncher
    {
        private readonly Func<string> _appPathResolver;
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;

        public ApplicationLauncher(Func<string> appPathResolver, ILauncher launcher, IFileManager fileManager)
        {
            _appPathResolver = appPathResolver;
            _launcher = launcher;
            _fileManager = fileManager;
        }

        public bool LaunchApplication()
        {
            var appFilePath = _appPathResolver();

            // Thanks to the short-circuit, a missing file returns false without calling the
            // launcher. Otherwise, the launcher's own result is returned.
            return _fileManager.FileExists(appFilePath) && _launcher.LaunchFile(appFilePath, null, false, true);
        }
    }
}

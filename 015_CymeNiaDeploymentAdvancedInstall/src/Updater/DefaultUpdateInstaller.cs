/*
 * Runs an update by starting the updater program with its arguments through the injected launcher
 * and returning the launcher's boolean result.
 */
using CymeNia.Common.Annotations;
using CymeNia.Common.SystemUtilities;
using CymeNia.Deployment.Updater;

namespace CymeNia.Deployment.AdvancedInstaller.Updater
{
    [UsedImplicitly]
    public sealed class DefaultUpdateInstaller : IUpdateInstaller
    {
        private readonly ILauncher _launcher;

        public DefaultUpdateInstaller(ILauncher launcher)
        {
            _launcher = launcher;
        }

        public bool StartUpdateInstallation(string downloadsDirectory, string applicationName, string applicationRegistryKey, string updaterPath, string updaterArguments)
        {
            // Only the updater path and arguments are passed on, and the two flags are the same on
            // every call.
            return _launcher.LaunchFile(updaterPath, updaterArguments, false, true);
        }
    }
}

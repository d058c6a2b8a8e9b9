/*
 * Runs the external installation utility with the commands of the given steps and reports the
 * outcome through the Installed event. StartInstallation flattens the tokens of every step into
 * one space-separated argument string. It hands that string to the launcher along with
 * OnInstallerExited as the exit callback. When the utility exits, its exit code is mapped to an
 * InstallationStatus and raised to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Installation
{
    [UsedImplicitly]
    [SuppressMessage("ReSharper", "MultipleTypeNameDefInFile")]
    [SuppressMessage("ReSharper", "MethodTooLong")]
    public class Installer : IInstaller
    {
        #region Constants

        private const string UtilityAppName = "InstallationUtility\\CymeNia.Installation.Utility.exe";

        #endregion

        #region Properties

        private readonly ILauncher _launcher;

        #endregion

        #region Events

        public event EventHandler<InstalledEventArgs> Installed;
        #endregion

        #region Constructors

        public Installer(ILauncher launcher)
        {
            _launcher = launcher;
        }

        #endregion

        #region Methods

        public bool StartInstallation(params InstallationStep[] installationSteps)
        {
            // Example: a Dymo step followed by StartWindowsServiceStep("AppSvc") yields
            // "install-dymolabelprinterdriver <dymoUrl> <net35Url> start-windows-service AppSvc".
            var arguments = GenerateArguments(installationSteps);

            // The returned bool comes straight from the launcher; the installation outcome is not
            // known here and arrives only through Installed.
            return _launcher.LaunchFile(UtilityAppName, OnInstallerExited, arguments,
                true, true);
        }

        private void OnInstallerExited(int installerExitCode)
        {
            var installationStatus = GetInstallationStatus(installerExitCode);

            // Raised with this installer as the sender.
            Installed.RaiseEvent(this, new InstalledEventArgs(installationStatus));
        }

        private static InstallationStatus GetInstallationStatus(int installerExitCode)
        {
            switch (installerExitCode)
            {
                // Only -2, -1 and 0 have a defined meaning. Any other code, such as 3, is logged
                // as a warning and reported as Failed, the same as -1.
                case -2:
                    return InstallationStatus.NoInternetConnection;
                case -1:
                    return InstallationStatus.Failed;
                case 0:
                    return InstallationStatus.Succeeded;
                default:
                    LoggerContext.Current.LogWarning($"Unknown installer exit code {installerExitCode}");
                    return InstallationStatus.Failed;
            }
        }

        private static string GenerateArguments(IReadOnlyCollection<InstallationStep> installationSteps)
        {
            var arguments = new List<string>();

            foreach (var step in installationSteps)
            {
                var stepArgs = step.GetArguments();

                arguments.AddRange(stepArgs);
            }

            // An empty steps array produces an empty argument string.
            return string.Join(" ", arguments);
        }

        #endregion
    }
}

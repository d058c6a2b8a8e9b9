using System;
using System.Diagnostics.CodeAnalysis;

namespace CymeNia.Installation
{
    public interface IInstaller
    {
        event EventHandler<InstalledEventArgs> Installed;

        /// <summary>
        /// Returns whether the utility was launched; the installation result is delivered later
        /// through Installed.
        /// </summary>
        bool StartInstallation(params InstallationStep[] installationSteps);
    }

    [SuppressMessage("Sonar", "MissingBlankLines")]
    public enum InstallationStatus
    {
        /// <summary>
        /// Corresponds to utility exit code 0.
        /// </summary>
        Succeeded,
        /// <summary>
        /// Corresponds to utility exit code -2.
        /// </summary>
        NoInternetConnection,
        /// <summary>
        /// Generic status, currently used when the installer utility fails or exits with an unknown exit code.
        /// </summary>
        Failed
    }
}

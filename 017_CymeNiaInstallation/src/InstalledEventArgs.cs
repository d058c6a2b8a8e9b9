/*
 * Carries the outcome of one utility run, as mapped by Installer from its exit code, to handlers
 * of Installed. The status is fixed at construction and is read-only.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CymeNia.Installation
{
    [SuppressMessage("Sonar", "VariableDeclaredAndAssignedOnDifferentLines")]
    public sealed class InstalledEventArgs : EventArgs
    {
        #region Properties

        public InstallationStatus InstallationStatus { get; }

        #endregion

        #region Constructors

        public InstalledEventArgs(InstallationStatus installationStatus)
        {
            InstallationStatus = installationStatus;
        }

        #endregion
    }
}

/*
 * Decides whether the ConciergeLinkSQL instance of SQL Server is installed. It reads the
 * CurrentVersion string under that instance's LocalMachine registry key and requires it to parse
 * as a version of at least 12.0.0.0. A missing, empty or malformed value counts as not installed.
 */
using System;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class ClSqlServerExpress2014InstalledChecker : IThirdPartyInstalledChecker
    {
        private readonly IRegistryEditor _registryEditor;

        public ClSqlServerExpress2014InstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            // The instance name in this path must match the one in the ConciergeLinkSQL installer
            // arguments, upper-cased.
            const string registryPathOnUninstallerComplete =
                @"SOFTWARE\Microsoft\Microsoft SQL Server\CONCIERGELINKSQL\MSSQLServer\CurrentVersion";

            const string valueName = "CurrentVersion";

            string uninstallationVersion = _registryEditor.GetRegistryValue<string>(registryPathOnUninstallerComplete,
                valueName, RegistryHive.LocalMachine, true);

            if (string.IsNullOrEmpty(uninstallationVersion))
            {
                return false;
            }

            // Version.TryParse fails quietly, so a malformed value gives false instead of an
            // exception.
            if (!Version.TryParse(uninstallationVersion, out Version currentVersion))
            {
                return false;
            }

            var installedMinimumRequiredVersion = new Version(12, 0, 0, 0);

            return currentVersion >= installedMinimumRequiredVersion;
        }
    }
}

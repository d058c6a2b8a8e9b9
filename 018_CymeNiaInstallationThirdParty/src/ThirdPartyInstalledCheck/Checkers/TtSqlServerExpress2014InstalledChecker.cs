/*
 * Decides whether the TimeTrackerSQL SQL Server instance exists by reading its CurrentVersion
 * registry string. The string must parse as a version of at least 12.0.0.0. Empty, absent or
 * malformed values all give false, so only a parsable version can make this return true.
 */
using System;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class TtSqlServerExpress2014InstalledChecker : IThirdPartyInstalledChecker
    {
        private readonly IRegistryEditor _registryEditor;

        public TtSqlServerExpress2014InstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            // The upper-cased instance name here must match /INSTANCENAME=TimeTrackerSQL in the
            // matching installer factory.
            const string registryPathOnUninstallerComplete =
                @"SOFTWARE\Microsoft\Microsoft SQL Server\TIMETRACKERSQL\MSSQLServer\CurrentVersion";

            const string valueName = "CurrentVersion";

            string uninstallationVersion = _registryEditor.GetRegistryValue<string>(registryPathOnUninstallerComplete,
                valueName, RegistryHive.LocalMachine, true);

            // Missing and empty values are handled before parsing, so TryParse never sees null.
            if (string.IsNullOrEmpty(uninstallationVersion))
            {
                return false;
            }

            if (!Version.TryParse(uninstallationVersion, out Version currentVersion))
            {
                return false;
            }

            // Because undefined components compare lowest, "12.0" alone falls below this bound,
            // while "12.0.2000.8" meets it.
            var installedMinimumRequiredVersion = new Version(12, 0, 0, 0);

            return currentVersion >= installedMinimumRequiredVersion;
        }
    }
}

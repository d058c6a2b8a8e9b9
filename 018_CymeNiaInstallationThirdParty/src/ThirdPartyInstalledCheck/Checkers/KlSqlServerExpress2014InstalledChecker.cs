using System;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class KlSqlServerExpress2014InstalledChecker : IThirdPartyInstalledChecker
    {
        private readonly IRegistryEditor _registryEditor;

        public KlSqlServerExpress2014InstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            // The instance name must stay in step with /INSTANCENAME in the KeyLinkSQLV2 installer
            // arguments.
            const string registryPathOnUninstallerComplete =
                @"SOFTWARE\Microsoft\Microsoft SQL Server\KEYLINKSQLV2\MSSQLServer\CurrentVersion";

            const string valueName = "CurrentVersion";

            string uninstallationVersion = _registryEditor.GetRegistryValue<string>(registryPathOnUninstallerComplete,
                valueName, RegistryHive.LocalMachine, true);

            if (string.IsNullOrEmpty(uninstallationVersion))
            {
                return false;
            }

            // A value that is not a version, such as "abc", returns false rather than throwing.
            if (!Version.TryParse(uninstallationVersion, out Version currentVersion))
            {
                return false;
            }

            var installedMinimumRequiredVersion = new Version(12, 0, 0, 0);

            // "12.0.4100.1" is accepted, "11.0.2100.60" is rejected, and "12.0" is rejected
            // because its undefined build and revision compare lower than 12.0.0.0.
            return currentVersion >= installedMinimumRequiredVersion;
        }
    }
}

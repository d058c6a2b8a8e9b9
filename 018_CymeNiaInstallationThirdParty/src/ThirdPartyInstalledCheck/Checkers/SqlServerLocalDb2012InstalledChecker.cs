/*
 * Reports LocalDB 2012 as installed when the Version value under the 2012 redist key parses to at
 * least 11.1.3000.0. The value comes from the native path, or from the Wow6432Node path when the
 * native one is null.
 */
using System;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class SqlServerLocalDb2012InstalledChecker : IThirdPartyInstalledChecker
    {
        private const string SqlServerLocalDbX86RegistryKey = @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server 2012 Redist\MSSQL11E.LOCALDB\1033\CurrentVersion";
        private const string SqlServerLocalDbRegistryKey = @"SOFTWARE\Microsoft\Microsoft SQL Server 2012 Redist\MSSQL11E.LOCALDB\1033\CurrentVersion";
        private const string SqlServerLocalDbRegistryName = "Version";

        private readonly IRegistryEditor _registryEditor;

        public SqlServerLocalDb2012InstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            var installedVersionX64 = _registryEditor.GetRegistryValue<string>(
                SqlServerLocalDbRegistryKey,
                SqlServerLocalDbRegistryName,
                RegistryHive.LocalMachine,
                true);

            var installedVersionX86 = _registryEditor.GetRegistryValue<string>(
                SqlServerLocalDbX86RegistryKey,
                SqlServerLocalDbRegistryName,
                RegistryHive.LocalMachine,
                true);

            // The ?? operator falls back only on null, so an empty native value is not replaced by
            // the x86 one, and the check then returns false.
            installedVersionX64 = installedVersionX64 ?? installedVersionX86;
            if (string.IsNullOrEmpty(installedVersionX64))
            {
                return false;
            }

            // Any value that System.Version cannot parse, such as one with a single part, counts
            // as not installed.
            if (!Version.TryParse(installedVersionX64, out var actualVersion))
            {
                return false;
            }

            // With a four-part threshold, a stored "11.1.3000" parses with revision -1 and fails,
            // while "11.1.3000.0" passes.
            return actualVersion >= new Version(11, 1, 3000, 0);
        }
    }
}

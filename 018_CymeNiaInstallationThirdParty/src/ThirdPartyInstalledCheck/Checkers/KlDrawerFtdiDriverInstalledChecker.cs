/*
 * Decides whether the FTDI driver for the KL drawer is present using two registry tests in order.
 * First it looks for an uninstall entry under a fixed key. If that is absent, it lists the subkeys
 * of the driver package store and looks for the package name matching the OS bitness from the
 * injected environment service.
 */
using System.Collections.Generic;
using System.Linq;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    public class KlDrawerFtdiDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        /// <summary>
        /// If this uninstall entry exists, it is enough proof on its own and the driver store is
        /// never read.
        /// </summary>
        private const string UninstallationRegistryKeyName =
                      @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DA1835CFE32A9AC83DB6E43B97BFA11B3370C6EF";

        private const string RegistryKey = "SYSTEM\\DriverDatabase\\DriverPackages";

        /// <summary>
        /// The two names differ only in the architecture part, and exactly one is looked for,
        /// chosen by OS bitness.
        /// </summary>
        private const string X64SubkeyName = "ftdiport.inf_amd64_aecf22e1429ff417";
        private const string X86SubkeyName = "ftdiport.inf_x86_aecf22e1429ff417";

        private readonly IRegistryEditor _registryEditor;
        private readonly IEnvironmentInfoService _environmentInfoService;

        public KlDrawerFtdiDriverInstalledChecker(IRegistryEditor registryEditor, IEnvironmentInfoService environmentInfoService)
        {
            _registryEditor = registryEditor;
            _environmentInfoService = environmentInfoService;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            // The last argument is false here, while the SQL and scanner checkers pass true for
            // their registry reads.
            if (_registryEditor.CheckRegistryKeyExists(UninstallationRegistryKeyName, RegistryHive.LocalMachine, false))
            {
                return true;
            }

            // Reached only when the uninstall entry is missing; subkey names are fetched for the
            // whole package store.
            IReadOnlyCollection<string> subkeysNames = _registryEditor.GetSubkeysNames(RegistryKey, RegistryHive.LocalMachine, false);

            bool is64BitOperatingSystem = _environmentInfoService.Is64BitOperatingSystem;

            string neccessarySubkeyName = is64BitOperatingSystem? X64SubkeyName: X86SubkeyName;

            // Enumerable.Contains uses default string equality, so the match is exact and
            // case-sensitive.
            return subkeysNames.Contains(neccessarySubkeyName);
        }
    }
}

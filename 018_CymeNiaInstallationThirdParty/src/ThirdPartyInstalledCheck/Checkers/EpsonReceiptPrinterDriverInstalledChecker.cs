/*
 * Reads DisplayVersion from the Epson driver's Uninstall registry key under HKLM and reports the
 * driver as installed when the value parses and is at least 5.7; a missing, empty or unparseable
 * value means not installed.
 */
using System;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class EpsonReceiptPrinterDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        private const string EpsonReceiptDriverRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EPSON Advanced Printer Driver 5 For TM-T20";
        private const string EpsonReceiptDriverRegistryName = "DisplayVersion";

        /// <summary>
        /// Parsed versions compare numerically part by part, so 5.10 passes and 5.6.9 fails, and
        /// 5.7.0 also passes because the undefined build here counts lower than 0.
        /// </summary>
        private static readonly Version MinimumVersion = new Version(5, 7);

        private readonly IRegistryEditor _registryEditor;

        public EpsonReceiptPrinterDriverInstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            var actualVersionString = _registryEditor.GetRegistryValue<string>(
                EpsonReceiptDriverRegistryKey,
                EpsonReceiptDriverRegistryName,
                RegistryHive.LocalMachine,
                false);

            if (string.IsNullOrEmpty(actualVersionString))
            {
                return false;
            }

            if (!Version.TryParse(actualVersionString, out var actualVersion))
            {
                return false;
            }

            return actualVersion >= MinimumVersion;
        }
    }
}

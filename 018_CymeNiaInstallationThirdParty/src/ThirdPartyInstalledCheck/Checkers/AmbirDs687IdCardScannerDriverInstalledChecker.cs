/*
 * Reports a scanner driver as installed when the product version found for a fixed upgrade code
 * parses as a System.Version of at least 1.4.6; a null, empty or unparseable version string means
 * not installed.
 */
using System;
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class AmbirDs687IdCardScannerDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        private const string UpgradeCodeProgramGuid = "A2B15E21-8A08-4D4D-BB24-2CD6A1F07A4B";

        private readonly IUpgradeCodeInfoViewer _upgradeCodeInfoViewer;

        public AmbirDs687IdCardScannerDriverInstalledChecker(IUpgradeCodeInfoViewer upgradeCodeInfoViewer)
        {
            _upgradeCodeInfoViewer = upgradeCodeInfoViewer;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            string actualVersionString = _upgradeCodeInfoViewer.GetProductVersion(UpgradeCodeProgramGuid);
            if (string.IsNullOrEmpty(actualVersionString))
            {
                return false;
            }

            if (!Version.TryParse(actualVersionString, out var actualVersion))
            {
                return false;
            }

            return actualVersion >= new Version(1, 4, 6);
        }
    }
}

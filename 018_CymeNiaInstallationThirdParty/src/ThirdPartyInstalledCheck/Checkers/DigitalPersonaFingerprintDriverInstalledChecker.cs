using System;
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class DigitalPersonaFingerprintDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        private const string UpgradeCodeProgramGuid = "3D9DEB05-3CC9-4431-B9B7-F24CB4606D00";

        private readonly IUpgradeCodeInfoViewer _upgradeCodeInfoViewer;

        public DigitalPersonaFingerprintDriverInstalledChecker(IUpgradeCodeInfoViewer upgradeCodeInfoViewer)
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

            // An empty or unparseable version counts as not installed instead of throwing.
            if (!Version.TryParse(actualVersionString, out var actualVersion))
            {
                return false;
            }

            return actualVersion >= new Version(1, 4, 0, 835);
        }
    }
}

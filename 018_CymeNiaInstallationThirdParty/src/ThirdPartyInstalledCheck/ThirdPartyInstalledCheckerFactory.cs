/*
 * Maps each ThirdParties value to the checker that detects it, giving each checker only the one of
 * the three injected services it needs. Every call builds a new checker, so checkers share nothing
 * beyond these services. Values with no case throw, so a new ThirdParties member needs a matching
 * case here.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck
{
    [UsedImplicitly]
    public sealed class ThirdPartyInstalledCheckerFactory : IThirdPartyInstalledCheckerFactory
    {
        private readonly IProductCodeInfoViewer _productCodeInfoViewer;
        private readonly IUpgradeCodeInfoViewer _upgradeCodeInfoViewer;
        private readonly IRegistryEditor _registryEditor;

        public ThirdPartyInstalledCheckerFactory(
            IProductCodeInfoViewer productCodeInfoViewer,
            IUpgradeCodeInfoViewer upgradeCodeInfoViewer,
            IRegistryEditor registryEditor)
        {
            _productCodeInfoViewer = productCodeInfoViewer;
            _upgradeCodeInfoViewer = upgradeCodeInfoViewer;
            _registryEditor = registryEditor;
        }

        public IThirdPartyInstalledChecker CreateFrom(ThirdParties thirdParty)
        {
            switch (thirdParty)
            {
                case ThirdParties.AmbirDs687IdCardScanner:
                    // The DS687 and DigitalPersona checkers look up versions by upgrade code,
                    // while the DS687ix checker uses the product-code viewer.
                    return new AmbirDs687IdCardScannerDriverInstalledChecker(_upgradeCodeInfoViewer);

                case ThirdParties.AmbirDs687ixIdCardScanner:
                    return new AmbirDs687ixIdCardScannerDriverInstalledChecker(_productCodeInfoViewer);

                case ThirdParties.DigitalPersonaFingerprint:
                    return new DigitalPersonaFingerprintDriverInstalledChecker(_upgradeCodeInfoViewer);

                case ThirdParties.DymoLabelPrinter:
                    // This checker reads file versions from disk directly and takes no dependency.
                    return new DymoLabelPrinterDriverInstalledChecker();

                case ThirdParties.EpsonReceiptPrinter:
                    return new EpsonReceiptPrinterDriverInstalledChecker(_registryEditor);

                case ThirdParties.MotorolaCoreScanner:
                    // The Motorola uninstaller factory casts its checker to
                    // IMotorolaCoreScannerDriverInstalledChecker, so it must receive this concrete
                    // type or the cast throws InvalidCastException.
                    return new MotorolaCoreScannerDriverInstalledChecker(_registryEditor);

                // The SignaturePad value maps to the Topaz checker, whose name differs from the
                // enum member.
                case ThirdParties.SignaturePad:
                    return new TopazSignaturePadDriverInstalledChecker();

                case ThirdParties.Way2CallDialer:
                    return new Way2CallDialerDriverInstalledChecker(_registryEditor);

                case ThirdParties.SqlServerLocalDb2012:
                    return new SqlServerLocalDb2012InstalledChecker(_registryEditor);

                case ThirdParties.SqlServerLocalDb2014:
                    return new SqlServerLocalDb2014InstalledChecker(_registryEditor);

                case ThirdParties.ClSqlServerExpress2014:
                    return new ClSqlServerExpress2014InstalledChecker(_registryEditor);

                case ThirdParties.TtSqlServerExpress2014:
                    return new TtSqlServerExpress2014InstalledChecker(_registryEditor);

                case ThirdParties.KlSqlServerExpress2014:
                    return new KlSqlServerExpress2014InstalledChecker(_registryEditor);

                // The exception carries the unmatched value, which shows which enum member lacks a
                // case.
                default:
                    throw new ArgumentOutOfRangeException(nameof(thirdParty), thirdParty, null);
            }
        }
    }
}

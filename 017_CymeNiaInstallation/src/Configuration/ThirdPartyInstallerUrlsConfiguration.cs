/*
 * Exposes the download address of each third-party installer as a read-only property that
 * satisfies IThirdPartyInstallerUrlsConfiguration. Nothing is stored at construction: every getter
 * reads the matching setting from Settings.Default at the moment it is called. The class keeps no
 * state of its own, so any number of instances behave the same.
 */
using System.Configuration;
using CymeNia.Common.Annotations;
using CymeNia.Installation.Properties;
using CymeNia.Installation.ThirdParty.Configuration;

namespace CymeNia.Installation.Configuration
{
    [UsedImplicitly]
    public sealed class ThirdPartyInstallerUrlsConfiguration : IThirdPartyInstallerUrlsConfiguration
    {
        #region Properties

        /// <summary>
        /// Shortcut so each property below reads Settings.Default without repeating the qualifier.
        /// </summary>
        private static Settings Settings => Settings.Default;

        /// <summary>
        /// The X86/X64 pairs for Motorola, Epson, DigitalPersona and Ambir match the pairs that the
        /// install steps pass together to the utility, but those steps read Settings.Default
        /// directly rather than through this class.
        /// </summary>
        public string MotorolaCoreScannerDriverX86Url => Settings.MotorolaCoreScannerDriverX86Url;

        public string MotorolaCoreScannerDriverX64Url => Settings.MotorolaCoreScannerDriverX64Url;

        public string EpsonReceiptPrinterDriverX86Url => Settings.EpsonReceiptPrinterDriverX86Url;

        public string Way2CallDialerDriverUrl => Settings.Way2CallDialerDriverUrl;

        public string DymoLabelPrinterDriverUrl => Settings.DymoLabelPrinterDriverUrl;

        public string DigitalPersonaFingerprintReaderDriverX86Url => Settings.DigitalPersonaFingerprintReaderDriverX86Url;

        public string DigitalPersonaFingerprintReaderDriverX64Url => Settings.DigitalPersonaFingerprintReaderDriverX64Url;

        public string AmbirDs687IdCardScannerDriverX86Url => Settings.AmbirDs687IdCardScannerDriverX86Url;

        public string AmbirDs687IdCardScannerDriverX64Url => Settings.AmbirDs687IdCardScannerDriverX64Url;

        /// <summary>
        /// The ix variant has a single address with no architecture split, matching the one URL its
        /// install step sends.
        /// </summary>
        public string AmbirDs687ixIdCardScannerDriverUrl => Settings.AmbirDs687ixIdCardScannerDriverUrl;

        /// <summary>
        /// The Dymo step sends this address right after the Dymo driver URL.
        /// </summary>
        public string NetFramework35Url => Settings.NetFramework35Url;

        /// <summary>
        /// The Way2Call step sends this pair after the dialer driver URL.
        /// </summary>
        public string VisualCppRedistributableX86Url => Settings.VisualCppRedistributableX86Url;

        public string VisualCppRedistributableX64Url => Settings.VisualCppRedistributableX64Url;

        public string EpsonReceiptPrinterDriverX64Url => Settings.EpsonReceiptPrinterDriverX64Url;

        /// <summary>
        /// This address and the database installer addresses below are exposed here but not
        /// passed by any installation step in this assembly.
        /// </summary>
        public string TopazSignaturePadDriverUrl => Settings.TopazSignaturePadDriverUrl;

        public string SqlServerLocalDbInstallerUrl => Settings.SqlServerLocalDbInstallerUrl;

        public string SqlServerLocalDb2014InstallerUrl => Settings.SqlServerLocalDb2014InstallerUrl;

        public string SqlServerExpress2014X86Url => Settings.SqlServerExpress2014X86Url;

        public string SqlServerExpress2014X64Url => Settings.SqlServerExpress2014X64Url;

        #endregion
    }
}

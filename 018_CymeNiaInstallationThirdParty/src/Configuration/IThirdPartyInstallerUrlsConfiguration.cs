/*
 * Exposes read-only download URLs for each third-party driver, runtime and database installer.
 * Drivers that differ by architecture come as X86/X64 pairs, while others have one URL for both.
 * The factories in this document take such URLs as plain strings in their constructors and choose
 * within a pair with Environment.Is64BitOperatingSystem.
 */
namespace CymeNia.Installation.ThirdParty.Configuration
{
    public interface IThirdPartyInstallerUrlsConfiguration
    {
        #region Motorola CoreScanner
        string MotorolaCoreScannerDriverX86Url { get; }
        string MotorolaCoreScannerDriverX64Url { get; }
        #endregion

        #region Epson
        string EpsonReceiptPrinterDriverX86Url { get; }
        string EpsonReceiptPrinterDriverX64Url { get; }
        #endregion

        #region Way2Call
        string Way2CallDialerDriverUrl { get; }
        #endregion

        #region Dymo
        string DymoLabelPrinterDriverUrl { get; }
        #endregion

        #region DigitalPersona
        string DigitalPersonaFingerprintReaderDriverX86Url { get; }
        string DigitalPersonaFingerprintReaderDriverX64Url { get; }
        #endregion

        #region Ambir Scanners
        string AmbirDs687IdCardScannerDriverX86Url { get; }
        string AmbirDs687IdCardScannerDriverX64Url { get; }

        /// <summary>
        /// A single URL, unlike the DS687 pair above; the ix driver factory likewise takes one
        /// driver URL.
        /// </summary>
        string AmbirDs687ixIdCardScannerDriverUrl { get; }
        #endregion

        #region .Net Framework 3.5
        string NetFramework35Url { get; }
        #endregion

        #region Visual C++ Redistributable
        string VisualCppRedistributableX86Url { get; }
        string VisualCppRedistributableX64Url { get; }
        #endregion

        #region Topaz Signature Pad
        string TopazSignaturePadDriverUrl { get; }
        #endregion

        #region Dependencies
        string SqlServerLocalDbInstallerUrl { get; }
        string SqlServerLocalDb2014InstallerUrl { get; }
        string SqlServerExpress2014X86Url { get; }
        string SqlServerExpress2014X64Url { get; }
        #endregion
    }
}

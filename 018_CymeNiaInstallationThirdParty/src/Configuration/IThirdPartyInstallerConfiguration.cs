/*
 * Read-only download locations for each third-party driver, runtime and database installer the
 * setup can fetch. Some devices and runtimes have separate x86 and x64 entries, while others have
 * a single location.
 */
namespace CymeNia.Installation.ThirdParty.Configuration
{
    public interface IThirdPartyInstallerConfiguration
    {
        /// <summary>
        /// The x86 and x64 variants are separate members, so the caller picks one by the target
        /// architecture.
        /// </summary>
        string ZebraCoreScannerDriverX86Url { get; }

        string ZebraCoreScannerDriverX64Url { get; }

        string EpsonReceiptPrinterDriverX86Url { get; }

        string Way2CallDialerDriverUrl { get; }

        string DymoLabelPrinterDriverUrl { get; }

        string DigitalPersonaFingerprintReaderDriverX86Url { get; }

        string DigitalPersonaFingerprintReaderDriverX64Url { get; }

        string AmbirDs687IdCardScannerDriverUrl { get; }

        string AmbirDs687ixIdCardScannerDriverUrl { get; }

        string NetFramework35Url { get; }

        string VisualCppRedistributableX86Url { get; }

        string VisualCppRedistributableX64Url { get; }

        string EpsonReceiptPrinterDriverX64Url { get; }

        string TopazSignaturePadDriverUrl { get; }

        string SqlServerLocalDbInstallerUrl { get; }

        string SqlServerLocalDb2014InstallerUrl { get; }

        string SqlServerExpress2014X64Url { get; }

        string SqlServerExpress2014X86Url { get; }

        string DrawerFtdiDriverUrl { get; }

        string NetFramework452InstallerUrl { get; }
    }
}

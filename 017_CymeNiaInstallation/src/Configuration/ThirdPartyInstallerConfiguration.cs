/*
 * Supplies download addresses for third-party drivers, runtimes and database installers by reading
 * each one from the application's generated settings class. Every property is a plain pass-through
 * to the default settings instance, read again on each access with nothing cached, so the values
 * always reflect the current settings. The class holds no state of its own and calls need no
 * order. It exposes these values through the third-party installer configuration interface rather
 * than to callers directly.
 */
using CymeNia.Common.Annotations;
using CymeNia.Installation.Properties;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Configuration;

namespace CymeNia.Installation.Configuration
{
  [UsedImplicitly]
  public sealed class ThirdPartyInstallerConfiguration : IThirdPartyInstallerConfiguration
  {
    /// <summary>
    /// The property shares its name with its type, so the member access on the next line resolves
    /// to the type's static member rather than calling this getter again.
    /// </summary>
    private static Settings Settings
    {
      get { return Settings.Default; }
    }

    /// <summary>
    /// Architecture variants are separate settings; nothing in this class picks between x86 and
    /// x64.
    /// </summary>
    public string ZebraCoreScannerDriverX86Url
    {
      get { return Settings.ZebraCoreScannerDriverX86Url; }
    }

    public string ZebraCoreScannerDriverX64Url
    {
      get { return Settings.ZebraCoreScannerDriverX64Url; }
    }

    public string EpsonReceiptPrinterDriverX86Url
    {
      get { return Settings.EpsonReceiptPrinterDriverX86Url; }
    }

    public string Way2CallDialerDriverUrl
    {
      get { return Settings.Way2CallDialerDriverUrl; }
    }

    public string DymoLabelPrinterDriverUrl
    {
      get { return Settings.DymoLabelPrinterDriverUrl; }
    }

    public string DigitalPersonaFingerprintReaderDriverX86Url
    {
      get { return Settings.DigitalPersonaFingerprintReaderDriverX86Url; }
    }

    public string DigitalPersonaFingerprintReaderDriverX64Url
    {
      get { return Settings.DigitalPersonaFingerprintReaderDriverX64Url; }
    }

    public string AmbirDs687IdCardScannerDriverUrl
    {
      get { return Settings.AmbirDs687IdCardScannerDriverUrl; }
    }

    public string AmbirDs687ixIdCardScannerDriverUrl
    {
      get { return Settings.AmbirDs687ixIdCardScannerDriverUrl; }
    }

    /// <summary>
    /// Runtime and redistributable addresses follow the same read-through pattern as the driver
    /// entries.
    /// </summary>
    public string NetFramework35Url
    {
      get { return Settings.NetFramework35Url; }
    }

    public string VisualCppRedistributableX86Url
    {
      get { return Settings.VisualCppRedistributableX86Url; }
    }

    public string VisualCppRedistributableX64Url
    {
      get { return Settings.VisualCppRedistributableX64Url; }
    }

    public string EpsonReceiptPrinterDriverX64Url
    {
      get { return Settings.EpsonReceiptPrinterDriverX64Url; }
    }

    public string TopazSignaturePadDriverUrl
    {
      get { return Settings.TopazSignaturePadDriverUrl; }
    }

    public string SqlServerLocalDbInstallerUrl
    {
      get { return Settings.SqlServerLocalDbInstallerUrl; }
    }

    public string SqlServerLocalDb2014InstallerUrl
    {
      get { return Settings.SqlServerLocalDb2014InstallerUrl; }
    }

    public string SqlServerExpress2014X64Url
    {
      get { return Settings.SqlServerExpress2014X64Url; }
    }

    public string SqlServerExpress2014X86Url
    {
      get { return Settings.SqlServerExpress2014X86Url; }
    }

    public string DrawerFtdiDriverUrl
    {
      get { return Settings.DrawerFtdiDriverUrl; }
    }

    /// <summary>
    /// Whatever the setting holds is returned as is, with no check for empty or malformed
    /// addresses.
    /// </summary>
    public string NetFramework452InstallerUrl
    {
      get { return Settings.NetFramework452InstallerUrl; }
    }
  }
}

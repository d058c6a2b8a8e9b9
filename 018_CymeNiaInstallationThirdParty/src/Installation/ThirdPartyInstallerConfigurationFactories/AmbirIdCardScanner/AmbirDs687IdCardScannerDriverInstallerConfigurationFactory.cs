/*
 * Builds the install settings for the DS687 ID card scanner driver. GetInstallerConfig chooses the
 * x64 or x86 MSI URL and passes the installed checker's method as a delegate, so the check runs
 * whenever the installer calls it. It also adds one pre-setup action that removes an older driver.
 * GetInstallerBehavior pairs this config with MSI handling.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.AmbirIdCardScanner
{
    /// <summary>
    /// Picks the driver MSI by operating system bitness and runs the uninstall of the obsolete
    /// driver as a pre-setup action.
    /// </summary>
    public sealed class AmbirDs687IdCardScannerDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        private const string Silent = "/quiet";
        private const string NoRestart = "/norestart";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly IObsoleteAmbirDriverUninstaller _obsoleteAmbirDriverUninstaller;
        private readonly string _driverX86Url;
        private readonly string _driverX64Url;

        public AmbirDs687IdCardScannerDriverInstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            IObsoleteAmbirDriverUninstaller obsoleteAmbirDriverUninstaller,
            string driverX86Url,
            string driverX64Url)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _obsoleteAmbirDriverUninstaller = obsoleteAmbirDriverUninstaller;
            _driverX86Url = driverX86Url;
            _driverX64Url = driverX64Url;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // Is64BitOperatingSystem reflects Windows, not this process, so a 32-bit setup on
            // 64-bit Windows still downloads the x64 driver.
            var driverUrl = Environment.Is64BitOperatingSystem
                ? _driverX64Url
                : _driverX86Url;

            // Gives "/quiet /norestart", the Windows Installer switches for no UI and no reboot.
            var startArguments = string.Format("{0} {1}", Silent, NoRestart);

            // Both method groups are bound to the injected objects here, and nothing runs until
            // the installer invokes them.
            return new InstallerConfig(driverUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, startArguments,
                new Func<Task<bool>>[] { _obsoleteAmbirDriverUninstaller.UninstallObsoleteAmbirDriverAsync });
        }

        public IInstallerBehavior GetInstallerBehavior()
        {
            return new SingleFileInstallerBehavior(SingleFileType.Msi);
        }
    }
}

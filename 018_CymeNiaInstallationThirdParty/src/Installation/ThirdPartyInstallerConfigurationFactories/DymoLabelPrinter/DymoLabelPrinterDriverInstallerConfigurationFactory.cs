/*
 * Builds the label printer driver install as one executable run with "/s", plus two pre-setup
 * actions held in an array whose order fixes their sequence. Both actions are lambdas, so building
 * the config starts nothing; the work happens only when the installer invokes them. Each action
 * reports a bool, and the .NET 3.5 step reads its URL from this factory's field.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter
{
    /// <summary>
    /// Configures the label printer driver install. Before it, the pre-setup actions close programs
    /// using the driver DLL and then install .NET Framework 3.5.
    /// </summary>
    public sealed class DymoLabelPrinterDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        private const string Silent = "/s";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly IApplicationsDependingDymoTerminator _applicationsDependingDymoTerminator;
        private readonly INetFramework35Installer _netFramework35Installer;
        private readonly string _driverUrl;
        private readonly string _netFramework35FileUrl;

        public DymoLabelPrinterDriverInstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            IApplicationsDependingDymoTerminator applicationsDependingDymoTerminator,
            INetFramework35Installer netFramework35Installer,
            string driverUrl,
            string netFramework35FileUrl)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _applicationsDependingDymoTerminator = applicationsDependingDymoTerminator;
            _netFramework35Installer = netFramework35Installer;
            _driverUrl = driverUrl;
            _netFramework35FileUrl = netFramework35FileUrl;
        }

        public InstallerConfig GetInstallerConfig()
        {
            var preSetupActions = new Func<Task<bool>>[]
            {
                () =>
                {
                    _applicationsDependingDymoTerminator.Terminate();

                    // Terminate returns nothing, so this action always reports success, even if
                    // some process could not be closed.
                    return Task.FromResult(true);
                },
                async () => await _netFramework35Installer.InstallNetFramework35Async(_netFramework35FileUrl)
            };

            // "/s" is the entire start argument string for the driver executable.
            return new InstallerConfig(_driverUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, Silent,
                preSetupActions);
        }

        public IInstallerBehavior GetInstallerBehavior()
        {
            return new SingleFileInstallerBehavior(SingleFileType.Exe);
        }
    }
}

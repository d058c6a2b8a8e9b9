/*
 * Supplies the uninstall setup for the label printer driver. The config runs the uninstaller with
 * "/S" and adds one pre-uninstall action that terminates applications depending on Dymo before
 * removal. Removal itself is done by a Dymo-specific behavior built from the launcher and file
 * manager. The installed check comes from the injected checker.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class DymoLabelPrinterDriverUninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        private const string Silent = "/S";

        private readonly IThirdPartyInstalledChecker _driverInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;
        private readonly IApplicationsDependingDymoTerminator _applicationsDependingDymoTerminator;

        public DymoLabelPrinterDriverUninstallerConfigurationFactory(
            IThirdPartyInstalledChecker driverInstalledChecker, ILauncher launcher,
            IFileManager fileManager, IApplicationsDependingDymoTerminator applicationsDependingDymoTerminator)
        {
            _driverInstalledChecker = driverInstalledChecker;
            _launcher = launcher;
            _fileManager = fileManager;
            _applicationsDependingDymoTerminator = applicationsDependingDymoTerminator;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            // Runs synchronously and always reports true, so this step never stops the uninstall
            // by its result. If Terminate throws, the exception surfaces in Uninstaller's try
            // block and is handled there.
            var preUninstallAction = new Func<Task<bool>>(() =>
            {
                _applicationsDependingDymoTerminator.Terminate();
                return Task.FromResult(true);
            });

            // The action is wrapped in an array because UninstallerConfig takes a sequence and
            // runs its items in order.
            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled, Silent,
                preUninstallActions: new[] { preUninstallAction });
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            // Uninstaller passes "/S" from the config into this behavior's UninstallAsync.
            return new DymoLabelPrinterDriverUninstallerBehavior(_launcher, _fileManager);
        }
    }
}

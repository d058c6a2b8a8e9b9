/*
 * Wires a dialer driver's removal into the uninstaller contract. The installed check is delegated
 * entirely to the injected checker. The behavior deletes driver files and registry data itself,
 * using the file manager, registry editor and environment info passed in, and runs no external
 * uninstaller. No UI mode or argument string is involved.
 */
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class Way2CallDialerDriverWindows10X64UninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        private readonly IThirdPartyInstalledChecker _driverInstalledChecker;
        private readonly IFileManager _fileManager;
        private readonly IRegistryEditor _registryEditor;
        private readonly IEnvironmentInfoService _environmentInfoService;

        public Way2CallDialerDriverWindows10X64UninstallerConfigurationFactory(IThirdPartyInstalledChecker driverInstalledChecker,
            IFileManager fileManager, IRegistryEditor registryEditor, IEnvironmentInfoService environmentInfoService)
        {
            _driverInstalledChecker = driverInstalledChecker;
            _fileManager = fileManager;
            _registryEditor = registryEditor;
            _environmentInfoService = environmentInfoService;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            // The one-argument UninstallerConfig constructor is used because the paired behavior
            // ignores any arguments it receives.
            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            return new Way2CallDialerDriverWindows10X64UninstallerBehavior(_fileManager, _registryEditor,
                _environmentInfoService);
        }
    }
}

/*
 * Installs .NET Framework 3.5 by building its own Installer from three parts: a config with the
 * given URL, "/q /norestart" and a registry-based installed check, plus single-executable
 * handling. It runs the download and install with a progress sink that discards updates and with
 * no download-start retry. It then maps the resulting status to a bool.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter
{
    [UsedImplicitly]
    public class NetFramework35Installer : INetFramework35Installer
    {
        /// <summary>
        /// Read from HKLM; the framework counts as installed only when the Install value equals
        /// exactly 1.
        /// </summary>
        private const string Key = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5";
        private const string Name = "Install";
        private const int RegistryValueShouldBe = 1;
        private const string Silent = "/q";
        private const string NoRestart = "/norestart";

        private readonly IFileDownloadManager _fileDownloadManager;
        private readonly ILauncher _launcher;
        private readonly IRegistryEditor _registryManager;

        public NetFramework35Installer(IFileDownloadManager fileDownloadManager,
            ILauncher launcher,
            IRegistryEditor registryManager)
        {
            _fileDownloadManager = fileDownloadManager;
            _launcher = launcher;
            _registryManager = registryManager;
        }

        public async Task<bool> InstallNetFramework35Async(string installerUrl)
        {
            var installerConfig = GenerateConfig(installerUrl);
            // Each call creates a fresh behavior and Installer, so no state is shared between
            // calls.
            var installerBehavior = new SingleFileInstallerBehavior(SingleFileType.Exe);
            var installer = new Installer(installerConfig, installerBehavior, _fileDownloadManager, _launcher);

            var installationStatus = await installer.DownloadAndInstallAsync(
                new Progress<InstallationProgress>(p => { }), false);

            // Only Succeeded gives true; NoInternetConnection and Failed both give false.
            return installationStatus == InstallationStatus.Succeeded;
        }

        private InstallerConfig GenerateConfig(string installerUrl)
        {
            var startArguments = string.Format("{0} {1}", Silent, NoRestart);

            // CheckIfInstalled is passed as a delegate, so the registry is read when the Installer
            // asks, not here.
            return new InstallerConfig(installerUrl, CheckIfInstalled, startArguments);
        }

        private bool CheckIfInstalled()
        {
            var registryValue = _registryManager.GetRegistryValue<int>(Key, Name, RegistryHive.LocalMachine, true);

            return registryValue == RegistryValueShouldBe;
        }
    }
}

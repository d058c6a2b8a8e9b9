/*
 * Installs the Visual C++ runtime when its registry version is missing or too old. GenerateConfig
 * picks the x64 or x86 URL by operating system bitness and adds "/q /norestart" and a
 * version-based installed check. A fresh Installer then downloads and runs the executable, with
 * progress discarded and no download-start retry. The result is true only on Succeeded.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.Way2CallDialer
{
    [UsedImplicitly]
    public sealed class VisualCppRedistributableInstaller : IVisualCppRedistributableInstaller
    {
        /// <summary>
        /// Version string under HKLM for the 12.0 runtime; it is compared against
        /// RegistryValueMinimumVersion, not checked for equality.
        /// </summary>
        private const string RegistryKey = @"SOFTWARE\Microsoft\DevDiv\VC\Servicing\12.0\RuntimeMinimum";
        private const string RegistryName = "Version";
        private const string RegistryValueMinimumVersion = "12.0.21005";
        private const string Silent = "/q";
        private const string NoRestart = "/norestart";

        private readonly IFileDownloadManager _fileDownloadManager;
        private readonly ILauncher _launcher;
        private readonly IRegistryEditor _registryManager;

        public VisualCppRedistributableInstaller(IFileDownloadManager fileDownloadManager,
            ILauncher launcher,
            IRegistryEditor registryManager)
        {
            _fileDownloadManager = fileDownloadManager;
            _launcher = launcher;
            _registryManager = registryManager;
        }

        public async Task<bool> InstallVisualCppRedistributableAsync(string visualCppRedistributableX86Url, string visualCppRedistributableX64Url)
        {
            // The config holds whichever URL fits the operating system.
            var installerConfig = GenerateConfig(visualCppRedistributableX86Url, visualCppRedistributableX64Url);
            var installerBehavior = new SingleFileInstallerBehavior(SingleFileType.Exe);
            var installer = new Installer(installerConfig, installerBehavior, _fileDownloadManager, _launcher);

            // The progress sink ignores every report, so callers see only the final bool.
            var installationStatus = await installer.DownloadAndInstallAsync(
                new Progress<InstallationProgress>(p => { }), false);

            // NoInternetConnection and Failed both map to false.
            return installationStatus == InstallationStatus.Succeeded;
        }

        private InstallerConfig GenerateConfig(string visualCppRedistributableX86Url, string visualCppRedistributableX64Url)
        {
            // Windows bitness decides, so a 32-bit caller on 64-bit Windows still gets the x64
            // package.
            var visualCppRedistributableUrl = Environment.Is64BitOperatingSystem
                ? visualCppRedistributableX64Url
                : visualCppRedistributableX86Url;

            var startArguments = string.Format("{0} {1}", Silent, NoRestart);

            return new InstallerConfig(visualCppRedistributableUrl, CheckIfInstalled, startArguments);
        }

        private bool CheckIfInstalled()
        {
            var registryValueText = _registryManager.GetRegistryValue<string>(RegistryKey, RegistryName,
                RegistryHive.LocalMachine, true);

            // No value counts as not installed.
            if (registryValueText == null)
                return false;

            var registryValue = new Version(registryValueText);
            var minimalRegistryValue = new Version(RegistryValueMinimumVersion);

            // Version compares part by part: "12.0.30501" is at least 12.0.21005 and counts as
            // installed, while "12.0.20000" does not. Text that cannot be parsed makes new Version
            // throw.
            return registryValue >= minimalRegistryValue;
        }
    }
}

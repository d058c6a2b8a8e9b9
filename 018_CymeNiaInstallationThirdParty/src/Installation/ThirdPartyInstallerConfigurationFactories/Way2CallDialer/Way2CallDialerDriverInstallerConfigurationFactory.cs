/*
 * Configures the dialer driver install from an archive whose executable sits in an x86 or x64
 * folder. GetInstallerConfig supplies the URL and installed check, no start arguments, and one
 * runtime pre-setup action. GetInstallerBehavior points the archive behavior at the
 * architecture-specific Install.exe. This class and the runtime installer both choose the
 * architecture with Environment.Is64BitOperatingSystem, so the driver and the runtime match.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.Way2CallDialer
{
    /// <summary>
    /// Builds the dialer driver install from a zip archive and adds the Visual C++ runtime install
    /// as a pre-setup action.
    /// </summary>
    public sealed class Way2CallDialerDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        /// <summary>
        /// Combined with an architecture folder into a path relative to the archive contents.
        /// </summary>
        private const string InstallerExecutableName = "Install.exe";
        private const string X86Path = "x86";
        private const string X64Path = "x64";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly IVisualCppRedistributableInstaller _visualCppRedistributableInstaller;
        private readonly string _driverUrl;
        private readonly string _visualCppRedistributableX86Url;
        private readonly string _visualCppRedistributableX64Url;

        public Way2CallDialerDriverInstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            IVisualCppRedistributableInstaller visualCppRedistributableInstaller,
            string driverUrl,
            string visualCppRedistributableX86Url,
            string visualCppRedistributableX64Url)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _visualCppRedistributableInstaller = visualCppRedistributableInstaller;
            _driverUrl = driverUrl;
            _visualCppRedistributableX86Url = visualCppRedistributableX86Url;
            _visualCppRedistributableX64Url = visualCppRedistributableX64Url;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // The lambda delays the runtime install until the installer runs its pre-setup
            // actions. It passes both URLs so that the runtime installer picks the architecture
            // itself.
            var preSetupActions = new Func<Task<bool>>[]
            {
                () => _visualCppRedistributableInstaller.InstallVisualCppRedistributableAsync(
                    _visualCppRedistributableX86Url,
                    _visualCppRedistributableX64Url)
            };

            // Null start arguments, so this config gives the driver executable no switches.
            return new InstallerConfig(_driverUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled,
                null, preSetupActions);
        }

        public IInstallerBehavior GetInstallerBehavior()
        {
            // Depends on Windows bitness, not on whether this process is 32-bit or 64-bit.
            var architectureFolderName = Environment.Is64BitOperatingSystem ? X64Path : X86Path;

            // On 64-bit Windows Path.Combine gives "x64\Install.exe"; on 32-bit Windows it gives
            // "x86\Install.exe".
            return new ZipArchiveInstallerBehavior(Path.Combine(architectureFolderName, InstallerExecutableName));
        }
    }
}

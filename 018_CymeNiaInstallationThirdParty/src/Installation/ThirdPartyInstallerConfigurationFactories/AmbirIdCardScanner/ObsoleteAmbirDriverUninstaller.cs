/*
 * Reads the installed version of an older scanner driver from the Windows Uninstall registry. When
 * that version is below 1.4.6, it removes the driver silently through msiexec on a worker thread.
 * It returns true when nothing needs removing or when msiexec exits with 0.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.AmbirIdCardScanner
{
    [UsedImplicitly]
    public class ObsoleteAmbirDriverUninstaller : IObsoleteAmbirDriverUninstaller
    {
        private const string MsiexecName = "msiexec.exe";
        private const string MinimumDriverVersion = "1.4.6";
        /// <summary>
        /// Serves both as the Uninstall registry subkey name and as the product argument to msiexec
        /// /x.
        /// </summary>
        private const string AmbirDriverUpgradeCode = "{7D8B9AC8-6D0A-4BEA-8726-A47B6EF604A0}";
        private const string Name = "DisplayVersion";
        private static readonly string Key = string.Format(
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}", AmbirDriverUpgradeCode);
        private static readonly string MsiexecArguments = string.Format("/x {0} /q", AmbirDriverUpgradeCode);

        private readonly ILauncher _launcher;
        private readonly IRegistryEditor _registryManager;

        public ObsoleteAmbirDriverUninstaller(ILauncher launcher,
            IRegistryEditor registryManager)
        {
            _launcher = launcher;
            _registryManager = registryManager;
        }

        public async Task<bool> UninstallObsoleteAmbirDriverAsync()
        {
            var driverVersion = _registryManager.GetRegistryValue<string>(Key,
                Name, RegistryHive.LocalMachine, true);

            // A missing DisplayVersion value means there is no driver to remove, which counts as
            // success.
            if (driverVersion == null)
                return true;

            // For example, "1.4.5" is below 1.4.6 and triggers removal, while "1.4.6" or "2.0"
            // returns true without any action. Text that Version cannot parse throws instead.
            if (new Version(driverVersion) < Version.Parse(MinimumDriverVersion))
                return await Task.Run(() => _launcher.ExecuteFile(MsiexecName, MsiexecArguments, true, true, true)) == 0;

            return true;
        }
    }
}

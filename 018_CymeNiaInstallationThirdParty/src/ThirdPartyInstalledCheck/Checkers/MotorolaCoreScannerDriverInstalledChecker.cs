/*
 * Detects the CoreScanner driver only by whether either of two HKLM registry keys exists, with no
 * version check. It exposes each key test separately through
 * IMotorolaCoreScannerDriverInstalledChecker so that the uninstaller factory can choose a product
 * code.
 */
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class MotorolaCoreScannerDriverInstalledChecker : IMotorolaCoreScannerDriverInstalledChecker
    {
        /// <summary>
        /// CheckIfX86DriverInstalled tests this Wow6432Node key, and CheckIfX64DriverInstalled
        /// tests the key without Wow6432Node.
        /// </summary>
        private const string OldMotorolaCoreScannerRegistryKey = @"SOFTWARE\Wow6432Node\Motorola\Motorola Scanners\CoreScanner";
        private const string NewMotorolaCoreScannerRegistryKey = @"SOFTWARE\Motorola\Motorola Scanners\CoreScanner";

        private readonly IRegistryEditor _registryEditor;

        public MotorolaCoreScannerDriverInstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            // The x64 key is tested first, and the x86 probe runs only when the x64 key is absent.
            return CheckIfX64DriverInstalled() || CheckIfX86DriverInstalled();
        }

        public bool CheckIfX86DriverInstalled()
        {
            return _registryEditor.CheckRegistryKeyExists(OldMotorolaCoreScannerRegistryKey, RegistryHive.LocalMachine, true);
        }

        public bool CheckIfX64DriverInstalled()
        {
            return _registryEditor.CheckRegistryKeyExists(NewMotorolaCoreScannerRegistryKey, RegistryHive.LocalMachine, true);
        }
    }
}

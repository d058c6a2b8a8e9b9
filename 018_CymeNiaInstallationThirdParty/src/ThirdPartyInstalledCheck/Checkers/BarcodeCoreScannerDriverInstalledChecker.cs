/*
 * Reports whether a CoreScanner barcode driver is present and which family it belongs to.
 * Everything is read from one LocalMachine registry key. The general check only tests that the key
 * exists. The Motorola checks treat a "Version" value below 3.0 as Motorola and the Zebra checks
 * treat 3.0 or above as Zebra, so for any one parsable version exactly one family matches. The x86
 * and x64 variants run identical code.
 */
using CymeNia.Common.RegistryManagement;
using System;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class BarcodeCoreScannerDriverInstalledChecker : IBarcodeScannerDriverInstalledChecker
    {
        /// <summary>
        /// All checks read this key, so Motorola and Zebra drivers are told apart only by the
        /// stored version.
        /// </summary>
        private const string DriverRegistryPath = "SOFTWARE\\Motorola\\Motorola Scanners\\CoreScanner";
        private readonly IRegistryEditor _registryEditor;

        public BarcodeCoreScannerDriverInstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            // True as soon as the key exists, whatever version it holds.
            return _registryEditor.CheckRegistryKeyExists(DriverRegistryPath, RegistryHive.LocalMachine, true);
        }

        public bool CheckIfMotorolaX86DriverInstalled()
        {
            string versionString =
                _registryEditor.GetRegistryValue<string>(DriverRegistryPath, "Version", RegistryHive.LocalMachine, true);

            // A missing value returns false. The Version constructor throws on text it cannot
            // parse, including a single component such as "3". For example, "2.5" gives true here.
            return versionString != null && new Version(versionString) < new Version(3, 0);
        }

        public bool CheckIfMotorolaX64DriverInstalled()
        {
            string versionString =
                _registryEditor.GetRegistryValue<string>(DriverRegistryPath, "Version", RegistryHive.LocalMachine, true);

            // This matches the x86 check exactly; the method name does not change which registry
            // data is read.
            return versionString != null && new Version(versionString) < new Version(3, 0);
        }

        public bool CheckIfZebraX86DriverInstalled()
        {
            string versionString =
                _registryEditor.GetRegistryValue<string>(DriverRegistryPath, "Version", RegistryHive.LocalMachine, true);

            // "3.02.0001" parses as 3.2.1 and is at least 3.0, so it counts as Zebra; "3.0" is
            // equal to 3.0 and also counts.
            return versionString != null && new Version(versionString) >= new Version(3, 0);
        }

        public bool CheckIfZebraX64DriverInstalled()
        {
            string versionString =
                _registryEditor.GetRegistryValue<string>(DriverRegistryPath, "Version", RegistryHive.LocalMachine, true);

            // This has the same logic as the x86 Zebra check, so the two always return the same
            // result.
            return versionString != null && new Version(versionString) >= new Version(3, 0);
        }
    }
}

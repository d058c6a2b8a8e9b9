/*
 * Reports the Way2Call dialer driver as installed when a non-empty Version value exists under the
 * MdPackage key. It checks the native path, then the Wow6432Node path, and never compares the
 * value's content.
 */
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class Way2CallDialerDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        private const string Way2CallDialerDriverRegistryKey = @"SOFTWARE\Way2Call\MdPackage";
        private const string Way2CallDialerDriverX86RegistryKey = @"SOFTWARE\Wow6432Node\Way2Call\MdPackage";
        private const string Way2CallDialerDriverRegistryName = "Version";

        private readonly IRegistryEditor _registryEditor;

        public Way2CallDialerDriverInstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            var installedVersionX64 = _registryEditor
                .GetRegistryValue<string>(
                    Way2CallDialerDriverRegistryKey,
                    Way2CallDialerDriverRegistryName,
                    RegistryHive.LocalMachine,
                    true);

            var installedVersionx86 = _registryEditor
                .GetRegistryValue<string>(
                    Way2CallDialerDriverX86RegistryKey,
                    Way2CallDialerDriverRegistryName,
                    RegistryHive.LocalMachine,
                    true);

            // Only a null native value falls back to the x86 one, so an empty native value means
            // not installed even when the x86 value is set; any non-empty text counts as
            // installed, whether or not it parses.
            installedVersionX64 = installedVersionX64 ?? installedVersionx86;
            return !string.IsNullOrEmpty(installedVersionX64);
        }
    }
}

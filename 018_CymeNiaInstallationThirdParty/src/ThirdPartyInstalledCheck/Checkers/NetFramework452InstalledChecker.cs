/*
 * Checks the .NET Framework 4 Release value in the LocalMachine registry and reports true when it
 * is at or above the 4.5.2 release number.
 */
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    /// <summary>
    /// this checker retrieves the needed information directly on the registry
    /// </summary>
    internal sealed class NetFramework452InstalledChecker : IThirdPartyInstalledChecker
    {
        private const string NetFrameworkV4ReleaseRegistryKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        /// <summary>
        /// Any Release value at or above this number counts as installed, so later framework
        /// versions also pass.
        /// </summary>
        private const int NetFramework452ReleaseNumber = 379893;
        private readonly IRegistryEditor _registryEditor;

        public NetFramework452InstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            var releaseValue = _registryEditor.GetRegistryValue<int?>(NetFrameworkV4ReleaseRegistryKey, "Release",
                RegistryHive.LocalMachine, false);

            // The comparison is lifted over int?, so a missing value (null) gives false rather
            // than throwing.
            return releaseValue >= NetFramework452ReleaseNumber;
        }
    }
}

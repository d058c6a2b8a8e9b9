/*
 * Final outcome of an uninstall batch; it reuses ThirdPartiesInstallationInfo, so Successful or
 * Failed there describes removal.
 */
using System.Collections.Generic;

namespace CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation
{
    public sealed class ThirdPartiesUninstallationResult
    {
        public IReadOnlyCollection<ThirdPartiesInstallationInfo> ThirdPartiesInstallationInfos { get; }

        public ThirdPartiesUninstallationResult(IReadOnlyCollection<ThirdPartiesInstallationInfo> thirdPartiesInstallationInfos)
        {
            ThirdPartiesInstallationInfos = thirdPartiesInstallationInfos;
        }
    }
}

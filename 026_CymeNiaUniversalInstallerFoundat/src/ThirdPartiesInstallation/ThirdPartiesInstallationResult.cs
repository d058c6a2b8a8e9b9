/*
 * Final outcome of an installation batch, with one ThirdPartiesInstallationInfo per third party;
 * the collection is stored as passed, without checks.
 */
using System.Collections.Generic;

namespace CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation
{
    public sealed class ThirdPartiesInstallationResult
    {
        public IReadOnlyCollection<ThirdPartiesInstallationInfo> ThirdPartiesInstallationInfos { get; }

        public ThirdPartiesInstallationResult(IReadOnlyCollection<ThirdPartiesInstallationInfo> thirdPartiesInstallationInfos)
        {
            ThirdPartiesInstallationInfos = thirdPartiesInstallationInfos;
        }
    }
}

/*
 * Wraps the per-prerequisite outcomes of one installation run in a read-only collection, kept in
 * the order the service added them.
 */
using System.Collections.Generic;

namespace CymeNia.UniversalInstaller.Foundation.PrerequisitesInstallation
{
    public sealed class PrerequisitesInstallationResult
    {
        public IReadOnlyCollection<PrerequisiteInstallationInfo> PrerequisiteInstallationInfos { get; }

        public PrerequisitesInstallationResult(IReadOnlyCollection<PrerequisiteInstallationInfo> prerequisiteInstallationInfos)
        {
            PrerequisiteInstallationInfos = prerequisiteInstallationInfos;
        }
    }
}

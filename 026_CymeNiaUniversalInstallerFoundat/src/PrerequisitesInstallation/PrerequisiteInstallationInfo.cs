/*
 * Records the installation outcome of one prerequisite. The constructor is private, so instances
 * come only from the two factory methods. A successful result always has a null exit code; a
 * failed one carries the exit code the caller passes, or null when none is given.
 */
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation;

namespace CymeNia.UniversalInstaller.Foundation.PrerequisitesInstallation
{
    public class PrerequisiteInstallationInfo
    {
        public ThirdParties Prerequisite { get; }
        public ThirdPartiesInstallationStatus InstallationStatus { get; }
        /// <summary>
        /// Null for every success, and for failures created without a code.
        /// </summary>
        public int? ExitCode { get; }

        private PrerequisiteInstallationInfo(ThirdParties prerequisite, ThirdPartiesInstallationStatus installationStatus, int? exitCode = null)
        {
            Prerequisite = prerequisite;
            InstallationStatus = installationStatus;
            ExitCode = exitCode;
        }

        public static PrerequisiteInstallationInfo CreateSuccessful(ThirdParties prerequisite)
        {
            return new PrerequisiteInstallationInfo(prerequisite, ThirdPartiesInstallationStatus.Successful);
        }
        public static PrerequisiteInstallationInfo CreateUnsuccessful(ThirdParties prerequisite, int? exitCode = null)
        {
            return new PrerequisiteInstallationInfo(prerequisite, ThirdPartiesInstallationStatus.Failed, exitCode);
        }
    }
}

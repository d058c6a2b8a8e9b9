/*
 * Records whether installing one third-party component succeeded or failed. The constructor is
 * private, so instances come only from the two factories. Unlike the prerequisite record it keeps
 * no exit code. ThirdPartiesUninstallationResult reuses this type, so the same statuses also
 * describe uninstall outcomes.
 */
using CymeNia.Installation.ThirdParty;

namespace CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation
{
    public class ThirdPartiesInstallationInfo
    {
        public ThirdParties ThirdParties { get; }
        public ThirdPartiesInstallationStatus InstallationStatus { get; }

        private ThirdPartiesInstallationInfo(ThirdParties thirdParties, ThirdPartiesInstallationStatus installationStatus)
        {
            ThirdParties = thirdParties;
            InstallationStatus = installationStatus;
        }

        public static ThirdPartiesInstallationInfo CreateSuccessful(ThirdParties thirdParties)
        {
            return new ThirdPartiesInstallationInfo(thirdParties, ThirdPartiesInstallationStatus.Successful);
        }

        public static ThirdPartiesInstallationInfo CreateUnsuccessful(ThirdParties thirdParties)
        {
            return new ThirdPartiesInstallationInfo(thirdParties, ThirdPartiesInstallationStatus.Failed);
        }
    }
}

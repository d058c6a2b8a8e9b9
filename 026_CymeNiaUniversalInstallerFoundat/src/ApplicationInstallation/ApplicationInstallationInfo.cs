/*
 * Pairs an application controller with the outcome of installing it, as an immutable value created
 * only through three factory methods. The private constructor makes callers pick Success, UserExit
 * or Error through CreateSuccessful, CreateUserCanceled or CreateUnsuccessful, so no other result
 * value can be attached from outside.
 */
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation
{
    public sealed class ApplicationInstallationInfo
    {
        public IApplicationController Application { get; }
        public ApplicationInstallationResult InstallationResult { get; }

        private ApplicationInstallationInfo(IApplicationController application, ApplicationInstallationResult installationResult)
        {
            Application = application;
            InstallationResult = installationResult;
        }

        public static ApplicationInstallationInfo CreateSuccessful(IApplicationController application)
        {
            return new ApplicationInstallationInfo(application, ApplicationInstallationResult.Success);
        }

        /// <summary>
        /// A user cancellation is recorded as UserExit, kept distinct from Error.
        /// </summary>
        public static ApplicationInstallationInfo CreateUserCanceled(IApplicationController application)
        {
            return new ApplicationInstallationInfo(application, ApplicationInstallationResult.UserExit);
        }

        public static ApplicationInstallationInfo CreateUnsuccessful(IApplicationController application)
        {
            return new ApplicationInstallationInfo(application, ApplicationInstallationResult.Error);
        }
    }
}

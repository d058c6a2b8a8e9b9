/*
 * Immutable outcome of an installation, built only through the factory methods. Success carries no
 * error code. A numeric failure becomes Failed with that code, and other unsuccessful statuses
 * carry no code.
 */
using System;

namespace CymeNia.Installation.ThirdParty.Installation.Installers
{
    public class InstallationResult
    {
        public bool IsSuccessful => Status == InstallationStatus.Succeeded;

        public InstallationStatus Status { get; }

        public int? ErrorCode { get; }

        private InstallationResult(InstallationStatus status, int? errorCode = null)
        {
            Status = status;
            ErrorCode = errorCode;
        }

        public static InstallationResult CreateSuccessful()
        {
            return new InstallationResult(InstallationStatus.Succeeded);
        }

        /// <summary>
        /// Passing Succeeded throws, so an "unsuccessful" result can never report success.
        /// </summary>
        public static InstallationResult CreateUnsuccessful(InstallationStatus status)
        {
            if (status == InstallationStatus.Succeeded)
            {
                throw new ArgumentOutOfRangeException(nameof(status), status, "Invalid status.");
            }

            return new InstallationResult(status);
        }

        public static InstallationResult CreateUnsuccessful(int errorCode)
        {
            return new InstallationResult(InstallationStatus.Failed, errorCode);
        }
    }
}

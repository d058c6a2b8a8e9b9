/*
 * Reports the result of a free-space check for an install: the required amount, whether the
 * drive's free space is below it, and the drive name, which is null when omitted.
 */
namespace CymeNia.UniversalInstaller.Foundation.DiskSpaceManagement
{
    public class AppInstallationAvailableFreeSpaceCheckResult
    {
        public long RequiredFreeSpace { get; }
        public bool IsFreeSpaceOnDriveBelowLimit { get; }
        public string DriveName { get; }

        public AppInstallationAvailableFreeSpaceCheckResult(long requiredFreeSpace, bool isFreeSpaceOnDriveBelowLimit, string driveName = null)
        {
            RequiredFreeSpace = requiredFreeSpace;
            IsFreeSpaceOnDriveBelowLimit = isFreeSpaceOnDriveBelowLimit;
            DriveName = driveName;
        }
    }
}

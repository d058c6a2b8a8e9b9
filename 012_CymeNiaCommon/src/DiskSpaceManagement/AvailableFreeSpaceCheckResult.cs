namespace CymeNia.Common.DiskSpaceManagement
{
    public sealed class AvailableFreeSpaceCheckResult
    {
        public bool IsFreeSpaceOnDriveBelowLimit { get; }

        public string DriveName { get; }

        public AvailableFreeSpaceCheckResult(bool isFreeSpaceOnDriveBelowLimit, string driveName)
        {
            IsFreeSpaceOnDriveBelowLimit = isFreeSpaceOnDriveBelowLimit;
            DriveName = driveName;
        }
    }
}

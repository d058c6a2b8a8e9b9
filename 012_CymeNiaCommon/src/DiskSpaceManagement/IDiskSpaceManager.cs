namespace CymeNia.Common.DiskSpaceManagement
{
    public interface IDiskSpaceManager
    {
        AvailableFreeSpaceCheckResult CheckIfFreeSpaceOnDriveIsBelowLimit(string path, long limitBytes);
    }
}

using System.IO;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.DiskSpaceManagement
{
    [UsedImplicitly]
    public class DiskSpaceManager : IDiskSpaceManager
    {
        /// <summary>
        /// Checks the drive that holds the path.
        /// </summary>
        public AvailableFreeSpaceCheckResult CheckIfFreeSpaceOnDriveIsBelowLimit(string path, long limitBytes)
        {
            var driveInfo = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));

            return new AvailableFreeSpaceCheckResult(driveInfo.AvailableFreeSpace < limitBytes, driveInfo.Name);
        }
    }
}

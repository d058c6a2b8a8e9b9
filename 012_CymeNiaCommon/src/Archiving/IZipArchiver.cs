using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CymeNia.Common.Archiving
{
    public interface IZipArchiver
    {
        byte[] GenerateZipArchive(Stream file, string fileName);

        Task<byte[]> GenerateZipArchiveAsync(IReadOnlyCollection<ArchivingItem> archivingItems);

        OperationResult<byte[]> GenerateZipArchiveFromDirectory(string directoryPath);
    }
}

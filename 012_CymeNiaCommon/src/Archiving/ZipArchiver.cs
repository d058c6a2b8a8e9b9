/*
 * Builds zip archives as byte arrays. The two Generate methods write one package part per input
 * stream into an in-memory System.IO.Packaging package, which also adds the package format's own
 * content-types entry. The directory method lets ZipFile write a temporary file and reads it back
 * through the injected file manager. Directory failures are logged and reported as an unsuccessful
 * result, while the stream methods let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Logger;

namespace CymeNia.Common.Archiving
{
    [UsedImplicitly]
    public class ZipArchiver : IZipArchiver
    {
        private readonly IFileManager _fileManager;

        public ZipArchiver(IFileManager fileManager)
        {
            _fileManager = fileManager;
        }

        public byte[] GenerateZipArchive(Stream file, string fileName)
        {
            using (var zipStream = new MemoryStream())
            {
                using (var package = Package.Open(zipStream, FileMode.Create))
                {
                    // The input is copied from its current position, not rewound, into a part
                    // compressed at the maximum level with an empty content type.
                    using (var packagePartStream = package.CreatePart(GetPackagePartUri(fileName), string.Empty, CompressionOption.Maximum).GetStream())
                    {
                        file.CopyTo(packagePartStream);
                    }
                }

                // The package is disposed before ToArray so its entries are flushed into the
                // memory stream; reading earlier would give an incomplete archive.
                return zipStream.ToArray();
            }
        }

        public async Task<byte[]> GenerateZipArchiveAsync(IReadOnlyCollection<ArchivingItem> archivingItems)
        {
            using (var zipStream = new MemoryStream())
            {
                using (var package = Package.Open(zipStream, FileMode.Create))
                {
                    foreach (var item in archivingItems)
                    {
                        // A repeated file name in archivingItems makes CreatePart throw, since a
                        // package cannot hold two parts with the same URI.
                        var part = package.CreatePart(GetPackagePartUri(item.FileName), string.Empty, CompressionOption.Maximum);
                        using (var packagePartStream = part.GetStream())
                        {
                            await item.Stream.CopyToAsync(packagePartStream);
                        }
                    }
                }

                return zipStream.ToArray();
            }
        }

        public OperationResult<byte[]> GenerateZipArchiveFromDirectory(string directoryPath)
        {
            var zipFileName = Path.GetRandomFileName();
            // A random name under the temp folder gives ZipFile.CreateFromDirectory, which will
            // not overwrite an existing file, a fresh path on each call.
            var tempZipPath = Path.Combine(Path.GetTempPath(), zipFileName);
            try
            {
                ZipFile.CreateFromDirectory(directoryPath, tempZipPath);
                return (OperationResult<byte[]>)_fileManager.ReadAllBytes(tempZipPath);
            }
            catch (Exception ex) when (ex.IsCatchableExceptionType())
            {
                LoggerContext.Current.LogWarning("Failed to create an archive from the directory " + directoryPath + ".", ex);
                return OperationResult<byte[]>.CreateUnsuccessful();
            }
            finally
            {
                // Cleanup runs on success and on failure; delete errors are swallowed so they
                // cannot replace the result already chosen.
                try
                {
                    if (_fileManager.FileExists(tempZipPath))
                    {
                        _fileManager.DeleteFile(tempZipPath);
                    }
                }
                catch (Exception ex) when (ex.IsCatchableExceptionType())
                {
                }
            }
        }

        private static Uri GetPackagePartUri(string packagePartName)
        {
            // Part URIs are relative paths that must begin with a slash, so a name such as
            // report.txt becomes /report.txt.
            return new Uri("/" + packagePartName, UriKind.Relative);
        }
    }
}

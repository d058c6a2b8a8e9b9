/*
 * Packs one input stream into an in-memory OPC package, a zip container, as a single maximally
 * compressed part named after the given file name. It returns the package's bytes.
 */
using System;
using System.IO;
using System.IO.Packaging;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.SystemUtilities
{
    [UsedImplicitly]
    public class ZipArchiver : IZipArchiver
    {
        public byte[] GenerateZipArchive(Stream file, string fileName)
        {
            using (var stream = new MemoryStream())
            {
                using (var package = Package.Open(stream, FileMode.Create))
                {
                    // The part gets an empty content type, and the input is copied from its
                    // current position to its end.
                    using (var destination = package.CreatePart(GetPackagePartUri(fileName), string.Empty, CompressionOption.Maximum)
                        .GetStream())
                    {
                        file.CopyTo(destination);
                    }
                }

                // ToArray runs only after the package is disposed, because disposal writes the
                // finished zip data into the memory stream.
                return stream.ToArray();
            }
        }

        private static Uri GetPackagePartUri(string packagePartName)
        {
            // For example, "report.csv" becomes the relative part URI "/report.csv".
            return new Uri(string.Format("/{0}", packagePartName), UriKind.Relative);
        }
    }
}

/*
 * Declares a contract that turns a stream and entry name into archive bytes.
 */
using System.IO;

namespace CymeNia.Common.SystemUtilities
{
    public interface IZipArchiver
    {
        byte[] GenerateZipArchive(Stream file, string fileName);
    }
}

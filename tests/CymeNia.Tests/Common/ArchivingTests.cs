/*
 * Checks that ZipArchiver turns one stream, several named streams and a folder's files into zip
 * bytes. Each result is reopened with System.IO.Compression and one entry is read back by name.
 * Every assertion goes through the shared ReadEntry helper, so entries are matched by file name
 * alone and not by their folder path inside the archive.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CymeNia.Common.Archiving;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class ArchivingTests
    {
        /// <summary>
        /// One archiver over the real FileManager serves both tests. xUnit builds a new instance of
        /// the test class for each test, so no archiver state carries from one test to the next.
        /// </summary>
        private readonly ZipArchiver _zipArchiver = new ZipArchiver(new FileManager());

        [Fact]
        public async Task ZipsAStreamItemsAndADirectory()
        {
            var single = _zipArchiver.GenerateZipArchive(new MemoryStream(Encoding.UTF8.GetBytes("log")), "app.log");
            Assert.Equal("log", ReadEntry(single, "app.log"));

            var items = await _zipArchiver.GenerateZipArchiveAsync(new[]
            {
                new ArchivingItem(new MemoryStream(Encoding.UTF8.GetBytes("first")), "first.log"),
                new ArchivingItem(new MemoryStream(Encoding.UTF8.GetBytes("second")), "second.log")
            });
            Assert.Equal("second", ReadEntry(items, "second.log"));

            var directory = TestEnvironment.CreateTemporaryFolder();
            File.WriteAllText(Path.Combine(directory, "user.config"), "settings");
            // GenerateZipArchiveFromDirectory returns a result wrapper rather than bytes. Its
            // Result holds the archive, and its IsSuccessful, checked in the next test, reports a
            // failure.
            var zipped = _zipArchiver.GenerateZipArchiveFromDirectory(directory);
            Assert.Equal("settings", ReadEntry(zipped.Result, "user.config"));
        }

        [Fact]
        public void MissingDirectoryIsAnUnsuccessfulResult()
        {
            Assert.False(_zipArchiver.GenerateZipArchiveFromDirectory(Path.Combine(TestEnvironment.CreateTemporaryFolder(), "missing")).IsSuccessful);
        }

        /// <summary>
        /// Single throws when no entry, or more than one entry, has this name. A missing or
        /// duplicated entry therefore fails the test here instead of returning the wrong text.
        /// </summary>
        private static string ReadEntry(byte[] zip, string name)
        {
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            using (var reader = new StreamReader(archive.Entries.Single(entry => entry.Name == name).Open()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

/*
 * Covers several small system helpers, one test each. Launcher starts /bin/sh and returns or
 * reports exit codes, and FileManager moves, reads and lists files. EnvironmentInfoService reads
 * system names from the registry set up by TestEnvironment.UseTemporaryRegistry.
 * NewtonsoftJsonSerializer follows DataMember names, and IniFileReader looks up a key within its
 * section. The launcher test needs /bin/sh to exist on the machine.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.SystemUtilities.FileExecution;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class SystemUtilitiesTests
    {
        [Fact]
        public void LauncherRunsAProgramAndReportsItsExitCode()
        {
            var launcher = new Launcher();
            var exited = new TaskCompletionSource<int>();

            // The three booleans choose how the process is run. With false, true, true the call
            // returns the exit code, here 3. The true, false, false call two lines below returns
            // null, so that combination reports no code.
            Assert.Equal(3, launcher.ExecuteFile("/bin/sh", "-c \"exit 3\"", false, true, true));
            // The options overload returns a result object whose ExitCode holds the code, here 4.
            Assert.Equal(4, launcher.ExecuteFile("/bin/sh", new FileExecutionOptions { Arguments = "-c \"exit 4\"", IsAbsolutePath = true }).ExitCode);
            Assert.Null(launcher.ExecuteFile("/bin/sh", "-c \"exit 5\"", true, false, false));
            // LaunchFile returns true at once and reports the exit code later through the
            // callback. The test therefore waits on the TaskCompletionSource for up to ten seconds
            // before reading 6.
            Assert.True(launcher.LaunchFile("/bin/sh", exitCode => exited.SetResult(exitCode), "-c \"exit 6\"", false, false));
            Assert.True(exited.Task.Wait(10000));
            Assert.Equal(6, exited.Task.Result);
        }

        [Fact]
        public void FileManagerMovesOverAndListsFiles()
        {
            var fileManager = new FileManager();
            var folder = TestEnvironment.CreateTemporaryFolder();
            fileManager.CreateDirectory(Path.Combine(folder, "sub"));
            fileManager.WriteAllText(Path.Combine(folder, "sub", "a.log"), "new");
            fileManager.WriteAllText(Path.Combine(folder, "b.log"), "old");

            // The last argument allows an overwrite: b.log already exists and ends up holding
            // a.log's text.
            fileManager.MoveFile(Path.Combine(folder, "sub", "a.log"), Path.Combine(folder, "b.log"), true);

            Assert.Equal("new", fileManager.ReadAllText(Path.Combine(folder, "b.log")));
            // With recursion on, only b.log is found, because the move took a.log out of sub.
            Assert.Single(fileManager.GetFiles(folder, "*.log", true));
            Assert.Empty(fileManager.GetFiles(Path.Combine(folder, "sub"), "*.log", false));
            fileManager.WriteAllText(Path.Combine(folder, "c.log"), "kept");
            // Without permission to overwrite, moving onto an existing file is expected to throw
            // IOException.
            Assert.Throws<IOException>(() => fileManager.MoveFile(Path.Combine(folder, "b.log"), Path.Combine(folder, "c.log"), false));
        }

        [Fact]
        public void EnvironmentInfoReadsTheSystemNameFromTheRegistry()
        {
            TestEnvironment.UseTemporaryRegistry();
            var registryEditor = new RegistryEditor();
            var environmentInfoService = new EnvironmentInfoService(registryEditor);
            // With the CurrentVersion key removed, the service falls back to
            // Environment.OSVersion.VersionString for the system name.
            registryEditor.DeleteRegistryKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            Assert.Equal(System.Environment.OSVersion.VersionString, environmentInfoService.OperatingSystemFullName);

            // The same service instance returns the values written after it was built. These
            // properties are therefore read when asked for, not fixed at construction.
            registryEditor.SetRegistryValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "Windows 10 Pro");
            registryEditor.SetRegistryValue(@"HARDWARE\DESCRIPTION\System\BIOS", "SystemManufacturer", "Maker");

            Assert.Equal("Windows 10 Pro", environmentInfoService.OperatingSystemFullName);
            Assert.Equal("Maker", environmentInfoService.MachineManufacturer);
        }

        [Fact]
        public void JsonSerializerUsesDataMemberNames()
        {
            var serializer = new NewtonsoftJsonSerializer();

            var json = serializer.Serialize(new Record { Name = "Connector" });

            // The JSON key is the DataMember name record_name, not the property name Name.
            Assert.Equal("{\"record_name\":\"Connector\"}", json);
            Assert.Equal("Connector", serializer.Deserialize<Record>(json).Name);
        }

        [Fact]
        public void IniFileReaderFindsAKeyInItsSection()
        {
            var path = Path.Combine(TestEnvironment.CreateTemporaryFolder(), "updates.ini");
            // The wanted key is written as lowercase version with spaces around the equals sign,
            // but looked up as Version. The test expects 2.1 from Update, not 1.0 from General. So
            // keys match without regard to case, the whitespace is trimmed, and the lookup stays
            // inside its section.
            File.WriteAllLines(path, new[] { "[General]", "Version=1.0", "[Update]", "version = 2.1" });
            var reader = new IniFileReader();

            Assert.Equal("2.1", reader.ReadValue(path, "Update", "Version"));
            // A missing key and a missing file both read as null rather than throwing.
            Assert.Null(reader.ReadValue(path, "Update", "Name"));
            Assert.Null(reader.ReadValue(path + ".missing", "Update", "Version"));
        }

        /// <summary>
        /// With DataContract, only members marked DataMember are serialized, and each uses the name
        /// given there.
        /// </summary>
        [DataContract]
        private sealed class Record
        {
            [DataMember(Name = "record_name")]
            public string Name { get; set; }
        }
    }
}

/*
 * Runs the database setup bootstrapper as administrator with the caller's argument string and
 * returns its exit code unchanged. The bootstrapper path comes from the BootstrapDir registry
 * value, a fixed subfolder and setup.exe. Only exit code 0 is listed as success.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.SystemUtilities.FileExecution;

namespace CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors
{
    internal sealed class SqlServer2014UninstallerBehavior : IUninstallerBehavior
    {
        private const string SetupFileName = "setup.exe";

        private readonly ILauncher _launcher;
        private readonly IRegistryEditor _registryEditor;

        public IReadOnlyCollection<int> SuccessfulExitCodes { get; }

        public SqlServer2014UninstallerBehavior(ILauncher launcher, IRegistryEditor registryEditor)
        {
            _launcher = launcher;
            _registryEditor = registryEditor;
            SuccessfulExitCodes = new List<int>
            {
                0
            };
        }

        public async Task<int?> UninstallAsync(string arguments = null)
        {
            string bootstrapDirectory = GetBootstrapDirectory();
            // If BootstrapDir is "X\", this gives "X\SQLServer2014\setup.exe".
            string bootstrapperFilePath = Path.Combine(bootstrapDirectory, SetupFileName);

            var executionOptions = new FileExecutionOptions
            {
                Arguments = arguments,
                RunAsAdmin = true
            };

            // The launcher call blocks, so it runs on a worker thread and only its ExitCode is
            // kept.
            return (await Task.Run(
                        () => _launcher.ExecuteFile(bootstrapperFilePath, executionOptions)))
                .ExitCode;
        }

        private string GetBootstrapDirectory()
        {
            // Reads BootstrapDir from HKLM under the version-120 bootstrap key and appends the
            // fixed SQLServer2014 folder.
            return Path.Combine(_registryEditor.GetRegistryValue<string>(
                @"SOFTWARE\Microsoft\Microsoft SQL Server\120\Bootstrap", "BootstrapDir",
                CymeNia.Common.RegistryManagement.RegistryHive.LocalMachine), "SQLServer2014");
        }
    }
}

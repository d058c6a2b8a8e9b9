/*
 * Runs a label-software uninstaller as administrator and reports the exit code of the process that
 * does the real work. The uninstaller executable is looked up in the 32-bit Program Files folder
 * first and then in the 64-bit one. If the launched file returns 0, the code polls for a follow-up
 * process named by ActualUninstallerProcessName. When it finds one, it waits for that process to
 * exit and returns that exit code. Only 0 is listed as success.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.SystemUtilities.FileExecution;

namespace CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors
{
    internal sealed class DymoLabelPrinterDriverUninstallerBehavior : IUninstallerBehavior
    {
        private const string ActualUninstallerProcessName = "Au_";
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;

        public IReadOnlyCollection<int> SuccessfulExitCodes { get; }

        public DymoLabelPrinterDriverUninstallerBehavior(ILauncher launcher, IFileManager fileManager)
        {
            _launcher = launcher;
            _fileManager = fileManager;
            SuccessfulExitCodes = new List<int>
            {
                0
            };
        }

        public async Task<int?> UninstallAsync(string arguments = null)
        {
            string uninstallerFilePath = GetUninstallerFilePath();

            var executionOptions = new FileExecutionOptions
            {
                Arguments = arguments,
                RunAsAdmin = true
            };

            // The blocking launcher call runs on a worker thread so the caller's context is not
            // held while the file runs.
            int? exitCode = (await Task.Run(
                                    () => _launcher.ExecuteFile(uninstallerFilePath, executionOptions)))
                .ExitCode;
            // A nonzero or null exit code is returned at once. Only 0 leads on to the search for
            // the follow-up process.
            if (exitCode != 0)
            {
                return exitCode;
            }

            Process uninstallationProcess = await GetActualUninstallationProcessAsync();
            if (uninstallationProcess == null)
            {
                // If no follow-up process appears within the polling window, the launcher's 0 is
                // returned as the result.
                return exitCode;
            }

            uninstallationProcess.EnableRaisingEvents = true;
            await Task.Run(() => uninstallationProcess.WaitForExit());

            return uninstallationProcess.ExitCode;
        }

        private static async Task<Process> GetActualUninstallationProcessAsync()
        {
            // Each try waits one second before looking, so the search lasts up to about 30
            // seconds, and even a process that is already running is found only after the first
            // second.
            const int maxTriesCount = 30;

            for (int i = 0; i < maxTriesCount; ++i)
            {
                await Task.Delay(1000);

                Process[] processes = Process.GetProcessesByName(ActualUninstallerProcessName);
                if (processes.Length == 0)
                {
                    continue;
                }

                // When several processes match, the one with the latest start time is chosen.
                return processes.OrderByDescending(p => p.StartTime).First();
            }

            return null;
        }

        private string GetUninstallerFilePath()
        {
            string environmentVariableProgramW6432 = System.Environment.GetEnvironmentVariable("ProgramW6432");
            string programFilesX86Path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86);
            string relativeFilePath = @"DYMO\DYMO Label Software\Uninstall DYMO Label.exe";
            // When ProgramW6432 is not defined, the 64-bit candidate path stays null.
            string absoluteX64FilePath = environmentVariableProgramW6432 != null ? Path.Combine(environmentVariableProgramW6432, relativeFilePath) : null;
            string absoluteX86FilePath = Path.Combine(programFilesX86Path, relativeFilePath);

            // The 32-bit location wins whenever it exists, even if the 64-bit file is also
            // present.
            if (_fileManager.FileExists(absoluteX86FilePath))
            {
                return absoluteX86FilePath;
            }
            // Returns null when neither candidate file exists.
            return _fileManager.FileExists(absoluteX64FilePath) ? absoluteX64FilePath : null;
        }
    }
}

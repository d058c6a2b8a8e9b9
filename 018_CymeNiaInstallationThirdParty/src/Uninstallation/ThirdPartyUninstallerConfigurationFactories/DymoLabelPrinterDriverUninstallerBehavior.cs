/*
 * Uninstalls the DYMO label software in two stages. It runs the uninstaller found under Program
 * Files, and when that exits with 0 it polls for a follow-on process named Au_, waits for it, and
 * returns that process's exit code. A nonzero launcher result is returned at once, and if no Au_
 * process appears within about 30 seconds the launcher's 0 is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    internal sealed class DymoLabelPrinterDriverUninstallerBehavior : IUninstallerBehavior
    {
        private const string ActualUninstallerProcessName = "Au_";

        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;

        public IReadOnlyCollection<int> SuccessfulExitCodes { get; }

        public DymoLabelPrinterDriverUninstallerBehavior(
            ILauncher launcher,
            IFileManager fileManager)
        {
            _launcher = launcher;
            _fileManager = fileManager;
            SuccessfulExitCodes = new List<int> { 0 };
        }

        public async Task<int?> UninstallAsync(string arguments = null)
        {
            var fileName = GetUninstallerFilePath();
            var exitCode = await Task.Run(() => _launcher.ExecuteFile(fileName, arguments, true, true, false));
            if (exitCode != 0)
            {
                return exitCode;
            }

            var uninstallationProcess = await GetActualUninstallationProcessAsync();
            if (uninstallationProcess == null)
            {
                return exitCode;
            }

            uninstallationProcess.EnableRaisingEvents = true;

            await Task.Run(() => uninstallationProcess.WaitForExit());

            // ExitCode is read only after WaitForExit, because reading it while the process is
            // still running throws InvalidOperationException.
            return uninstallationProcess.ExitCode;
        }

        private static async Task<Process> GetActualUninstallationProcessAsync()
        {
            // Each pass sleeps one second before looking, so the first check happens after one
            // second and the last after about thirty.
            for (var i = 0; i < 30; i++)
            {
                await Task.Delay(1000);

                var uninstallationProcesses = Process.GetProcessesByName(ActualUninstallerProcessName);
                if (uninstallationProcesses.Length > 0)
                {
                    // When several processes match, the one started most recently is chosen.
                    return uninstallationProcesses.OrderByDescending(p => p.StartTime).First();
                }
            }

            return null;
        }

        private string GetUninstallerFilePath()
        {
            var envProgramFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            // This holds SpecialFolder.ProgramFiles, which resolves to the x86 folder in a 32-bit
            // process on 64-bit Windows and to the native folder in a 64-bit process.
            var envProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            const string pathAfterProgramFiles = @"DYMO\DYMO Label Software\Uninstall DYMO Label.exe";

            var pathProgramFiles = envProgramFiles != null ? System.IO.Path.Combine(envProgramFiles, pathAfterProgramFiles) : null;
            var pathProgramFilesX86 = System.IO.Path.Combine(envProgramFilesX86, pathAfterProgramFiles);

            if (_fileManager.FileExists(pathProgramFilesX86))
            {
                return pathProgramFilesX86;
            }

            // Returns null when neither copy exists.
            return _fileManager.FileExists(pathProgramFiles) ? pathProgramFiles : null;
        }
    }
}

/*
 * Removes old DYMO Label software. It first looks up an MSI product code by product name. If a
 * code is found, it runs msiexec /x with that code silently as admin. Otherwise it looks for the
 * vendor's uninstaller under Program Files, trying the x86 folder first, and runs it with /S. The
 * result is true when the chosen uninstall exits with 0, or when neither route finds anything to
 * remove. Launcher calls run through Task.Run so the blocking process execution stays off the
 * caller's thread.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.SystemUtilities.FileExecution;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter
{
    [UsedImplicitly]
    public class ObsoleteDymoLabelPrinterDriverUninstaller : IObsoleteDymoLabelPrinterDriverUninstaller
    {
        private const string MsiexecName = "msiexec.exe";
        private const string ProductName = "DYMO Label";
        private const string Arguments = "/S";
        private const string MsiArguments = "/qn";
        private const int SuccessfulExitCode = 0;

        private const string DymoRelativePath =
            "DYMO\\DYMO Label Software\\Uninstall DYMO Label.exe";

        private readonly ILauncher _launcher;
        private readonly IProductCodeInfoViewer _productCodeInfoViewer;

        public ObsoleteDymoLabelPrinterDriverUninstaller(
            ILauncher launcher,
            IProductCodeInfoViewer productCodeInfoViewer)
        {
            _launcher = launcher;
            _productCodeInfoViewer = productCodeInfoViewer;
        }

        public async Task<bool> UninstallObsoleteDymoLabelPrinterDriverAsync()
        {
            // A null product code means no MSI registration was found under this name, so the
            // file-based uninstaller is tried instead.
            string productCode = GetProductCodeFrom(ProductName);

            if (productCode != null)
            {
                FileExecutionOptions executionOptions = new FileExecutionOptions
                {
                    Arguments = $"/x {productCode} {MsiArguments}",
                    RunAsAdmin = true,
                    IsAbsolutePath = true
                };

                // A null exit code compares unequal to 0, so a missing exit code yields false.
                int? exitCode = (await Task.Run(() => _launcher.ExecuteFile(MsiexecName, executionOptions))).ExitCode;

                return exitCode == SuccessfulExitCode;
            }

            string driverPath = GetInstalledOldDriverPath();
            // File.Exists returns false for a null path, so when no uninstaller is found at all
            // the method reports success.
            if (!System.IO.File.Exists(driverPath))
            {
                return true;
            }

            FileExecutionOptions fileExecutionOptions = new FileExecutionOptions
            {
                Arguments = Arguments,
                RunAsAdmin = true,
                IsAbsolutePath = true
            };

            int? fileExecutionExitCode =
                (await Task.Run(() => _launcher.ExecuteFile(driverPath, fileExecutionOptions))).ExitCode;

            return fileExecutionExitCode == SuccessfulExitCode;
        }

        private string GetProductCodeFrom(string productName)
        {
            return _productCodeInfoViewer.GetProductInfo(productName).ProductCode;
        }

        private string GetInstalledOldDriverPath()
        {
            // ProgramW6432 is defined only on 64-bit Windows; on 32-bit Windows it is null, and
            // the x64 candidate path stays null.
            string programfilesX64Path = Environment.GetEnvironmentVariable("ProgramW6432");
            // The x86 Program Files folder, also in a 64-bit process on 64-bit Windows.
            string programfilesX86Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            string programfilesX64DymoPath = (programfilesX64Path != null ?
                System.IO.Path.Combine(programfilesX64Path, DymoRelativePath) : null);
            string programfilesX86DymoPath = System.IO.Path.Combine(programfilesX86Path, DymoRelativePath);

            // Only the x86 candidate is checked here. The x64 path, possibly null, is returned
            // unchecked and verified by the caller.
            if (System.IO.File.Exists(programfilesX86DymoPath))
            {
                return programfilesX86DymoPath;
            }

            return programfilesX64DymoPath;
        }
    }
}

/*
 * Reads the file version of DLS.exe, preferring the copy under the x86 Program Files folder over
 * the native one, and reports the label software as installed when that version is at least
 * 8.5.1.1816.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class DymoLabelPrinterDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        public bool CheckIfThirdPartyInstalled()
        {
            // ProgramW6432 is unset on 32-bit Windows, which leaves this null and skips the
            // native-path probe.
            var envProgramFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            var envProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            const string pathAfterProgramFiles = @"DYMO\DYMO Label Software\DLS.exe";

            var pathProgramFiles = envProgramFiles != null ? Path.Combine(envProgramFiles, pathAfterProgramFiles) : null;
            var pathProgramFilesX86 = Path.Combine(envProgramFilesX86, pathAfterProgramFiles);

            var minVersion = new Version("8.5.1.1816");
            var actualVersionFromProgramFiles = TryGetFileVersion(pathProgramFiles);
            // The x86 copy wins when both files exist; the native one is used only when the x86
            // lookup returns null.
            var actualVersion = TryGetFileVersion(pathProgramFilesX86) ?? actualVersionFromProgramFiles;

            if (string.IsNullOrEmpty(actualVersion))
            {
                return false;
            }

            return new Version(actualVersion) >= minVersion;
        }

        private static string TryGetFileVersion(string filePath)
        {
            try
            {
                // A missing file or a null path throws, and the catch turns that into null so the
                // caller sees not installed.
                return FileVersionInfo.GetVersionInfo(filePath).FileVersion;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

/*
 * Treats the signature pad driver as installed when SigPlus.ocx in the SigPlus folder under the
 * Windows directory yields a non-null file version. The Windows directory comes from WINDIR, else
 * SYSTEMROOT, else a fixed C:\Windows. Any exception while reading the version, such as a missing
 * file, counts as not installed.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class TopazSignaturePadDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        public bool CheckIfThirdPartyInstalled()
        {
            var systemRoot = Environment.GetEnvironmentVariable("WINDIR") ?? Environment.GetEnvironmentVariable("SYSTEMROOT") ?? @"C:\Windows";
            string filePath = Path.Combine(systemRoot, "SigPlus", "SigPlus.ocx");
            return TryGetFileVersion(filePath) is not null;
        }

        private static string? TryGetFileVersion(string filePath)
        {
            try
            {
                return FileVersionInfo.GetVersionInfo(filePath).FileVersion;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

/*
 * Prepares a silent uninstall of the CoreScanner barcode driver through InstallShield. Depending
 * on OS bitness and the installed driver version (Motorola below 3.0, Zebra 3.0 and up), it picks
 * an embedded .iss response file and copies it into a temp file. It also extracts the product code
 * in braces, which locates setup.exe. GetUninstallerConfig must run before GetUninstallerBehavior,
 * because only it sets the product code and temp-file fields that the behavior and the abort
 * action read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using CymeNia.Common;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;
using static System.Environment;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class ZebraCoreScannerDriverUninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        /// <summary>
        /// These are manifest resource name prefixes; appending a file name such as
        /// uninstall_x64.iss gives the full embedded resource name.
        /// </summary>
        private const string MotorolaUninstallerConfigPath =
            "CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories.Resources.MotorolaCoreScannerDriver.";

        private const string ZebraUninstallerConfigPath =
            "CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories.Resources.ZebraCoreScannerDriver.";

        private const string UninstallerX64ConfigFileName = "uninstall_x64.iss";
        private const string UninstallerX86ConfigFileName = "uninstall_x86.iss";
        /// <summary>
        /// The constructor casts to this narrower interface, so the family-specific version checks
        /// are available.
        /// </summary>
        private readonly IBarcodeScannerDriverInstalledChecker _driverInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;
        /// <summary>
        /// This is set by GetConfigFileName and stays null until GetUninstallerConfig succeeds;
        /// GetUninstallerFilePath reads it.
        /// </summary>
        private string _productCode;
        /// <summary>
        /// This holds the temp copy of the response file; the abort action deletes whatever this
        /// field holds when it runs.
        /// </summary>
        private string _tempConfigFileName;
        private const string Silent = "-s";
        /// <summary>
        /// The response-file path is joined straight onto this switch with no space.
        /// </summary>
        private const string ConfigFileConfiguration = "-f1";

        public ZebraCoreScannerDriverUninstallerConfigurationFactory(IThirdPartyInstalledChecker driverInstalledChecker, ILauncher launcher, IFileManager fileManager)
        {
            // If the checker passed in does not implement IBarcodeScannerDriverInstalledChecker,
            // this cast throws InvalidCastException during construction.
            _driverInstalledChecker = (IBarcodeScannerDriverInstalledChecker)driverInstalledChecker;
            _launcher = launcher;
            _fileManager = fileManager;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            // The lambda reads the field when it is invoked, not now, so it sees the path assigned
            // further down.
            Action[] actionsOnAbortedProcess =
            {
                () => _fileManager.DeleteFile(_tempConfigFileName)
            };

            OperationResult<string> configFileNameResult = GetConfigFileName();

            if (!configFileNameResult.IsSuccessful)
            {
                // When no driver family or resource matches, the config carries only the
                // installed-check, with no arguments and no abort actions, and the product code
                // remains null.
                return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled);
            }

            _tempConfigFileName = configFileNameResult.Result;

            // This gives something like -s -f1 followed directly by the temp path; the path is not
            // quoted.
            var uninstallerArguments = $"{Silent} {ConfigFileConfiguration}{_tempConfigFileName}";

            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled, uninstallerArguments,
                actionsOnAbortedProcess: actionsOnAbortedProcess);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            // This depends on _productCode, so calling it before GetUninstallerConfig builds a
            // path with empty braces.
            string uninstallerFilePath = GetUninstallerFilePath();

            return new UninstallFileUninstallerBehavior(_launcher, uninstallerFilePath);
        }

        /// <summary>
        /// This reads the embedded response text, records its product code and writes the text to a
        /// fresh temp file. It returns that file's path, or an unsuccessful result when no resource
        /// was chosen.
        /// </summary>
        private OperationResult<string> GetConfigFileName()
        {
            OperationResult<string> configurationContent = GetConfigurationContent();
            if (!configurationContent.IsSuccessful)
            {
                return OperationResult<string>.CreateUnsuccessful();
            }

            // Path.GetTempFileName creates a zero-byte file on disk and returns its path;
            // WriteAllText then fills that file.
            string configFile = Path.GetTempFileName();

            // The product code comes from the same text written to disk, so the setup.exe path and
            // the response file refer to the same product.
            _productCode = GetProductCode(configurationContent.Result);

            _fileManager.WriteAllText(configFile, configurationContent.Result);

            // The string is implicitly converted to OperationResult<string>.
            return configFile;
        }

        private OperationResult<string> GetConfigurationContent()
        {
            // The resources are read from the assembly that contains this class.
            Assembly assembly = typeof(ZebraCoreScannerDriverUninstallerConfigurationFactory).Assembly;

            OperationResult<string> embeddedConfigFileNameResult = GetEmbeddedConfigFileName();
            if (!embeddedConfigFileNameResult.IsSuccessful)
            {
                return OperationResult<string>.CreateUnsuccessful();
            }

            // GetManifestResourceStream returns null when no resource has that name, so the chosen
            // name must match an embedded file exactly.
            using (Stream stream = assembly.GetManifestResourceStream(embeddedConfigFileNameResult.Result))
            using (var reader = new BinaryReader(stream))
            {
                // The BinaryReader uses UTF-8 by default and reads up to Length characters, where
                // Length is in bytes; for ASCII text such as a 300-byte .iss file this yields all
                // 300 characters.
                return new string(reader.ReadChars((int)stream.Length));
            }
        }

        private string GetUninstallerFilePath()
        {
            // ProgramW6432 is set on 64-bit Windows and absent on 32-bit Windows, where this is
            // null and the 64-bit path stays null.
            string programFiles64BitPath = GetEnvironmentVariable("ProgramW6432");
            // For a 32-bit process on 64-bit Windows, this special folder resolves to Program
            // Files (x86).
            string programFiles32BitPath = GetFolderPath(SpecialFolder.ProgramFiles);
            // Doubled braces in an interpolated string give literal braces, so a product code X
            // gives "InstallShield Installation Information\{X}\setup.exe".
            string uninstallFolder = $"InstallShield Installation Information\\{{{_productCode}}}\\setup.exe";

            string programFiles64BitUninstallerFilePath =
                programFiles64BitPath != null ? Path.Combine(programFiles64BitPath, uninstallFolder) : null;
            string programFiles32BitUninstallerFilePath = Path.Combine(programFiles32BitPath, uninstallFolder);

            // The 64-bit Program Files location is checked first, and the 32-bit location only if
            // that file is missing.
            if (!_fileManager.FileExists(programFiles64BitUninstallerFilePath))
            {
                if (!_fileManager.FileExists(programFiles32BitUninstallerFilePath))
                {
                    // Neither location has setup.exe, so the behavior receives a null path.
                    return null;
                }

                return programFiles32BitUninstallerFilePath;
            }

            return programFiles64BitUninstallerFilePath;
        }

        private OperationResult<string> GetEmbeddedConfigFileName()
        {
            // For a given version exactly one family matches, so checking Motorola first does not
            // hide a Zebra install.
            if (Environment.Is64BitOperatingSystem)
            {
                if (_driverInstalledChecker.CheckIfMotorolaX64DriverInstalled())
                {
                    return $"{MotorolaUninstallerConfigPath}{UninstallerX64ConfigFileName}";
                }

                if (_driverInstalledChecker.CheckIfZebraX64DriverInstalled())
                {
                    return $"{ZebraUninstallerConfigPath}{UninstallerX64ConfigFileName}";
                }
            }
            else
            {
                if (_driverInstalledChecker.CheckIfMotorolaX86DriverInstalled())
                {
                    return $"{MotorolaUninstallerConfigPath}{UninstallerX86ConfigFileName}";
                }

                if (_driverInstalledChecker.CheckIfZebraX86DriverInstalled())
                {
                    return $"{ZebraUninstallerConfigPath}{UninstallerX86ConfigFileName}";
                }
            }

            // This is reached when no Version value exists, leading to the argument-less config.
            return OperationResult<string>.CreateUnsuccessful();
        }

        private static string GetProductCode(string uninstallConfig)
        {
            // The regex matches one or more characters other than ']' between a '{' and a '}',
            // excluding the braces. It is greedy, so "{A}" gives "A", while "{A}x{B}" gives
            // "A}x{B".
            var regex = new Regex("(?<=\\{)[^]]+(?=\\})");
            Match productCodeMatch = regex.Match(uninstallConfig);

            if (!productCodeMatch.Success)
            {
                // With no braced text, the product code is null, and GetUninstallerFilePath then
                // builds a path with empty braces.
                return null;
            }

            return productCodeMatch.Value;
        }
    }
}

/*
 * Prepares a downloaded SQL Server package for installation. PrepareDownloadedFile renames the
 * download to .exe, runs it quietly to extract the media into a temporary folder, and returns the
 * path to SETUP.EXE there. If extraction does not exit with 0, it returns the bootstrapper itself.
 * Arguments pass through unchanged. RemoveTemporaryFiles relies on the paths saved by
 * PrepareDownloadedFile, so it must be called after it.
 */
using CymeNia.Common.Extensions;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Logger;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.SystemUtilities.FileExecution;
using System;
using System.IO;

namespace CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors
{
    /// <summary>
    /// Implements installation process of SQL Server.
    /// <para>First it extracts setup files into a temporary folder.</para>
    /// <para>Then runs SETUP.EXE with command line arguments.</para>
    /// </summary>
    internal sealed class SqlServerInstallerBehavior : IInstallerBehavior
    {
        private const string SetupFileName = "SETUP.EXE";
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;

        /// <summary>
        /// Both paths are set only by PrepareDownloadedFile and are read later by
        /// RemoveTemporaryFiles.
        /// </summary>
        private string _bootstrapperFilePath;
        private string _tempDirectory;

        public SqlServerInstallerBehavior(ILauncher launcher, IFileManager fileManager)
        {
            _launcher = launcher;
            _fileManager = fileManager;
        }

        string IInstallerBehavior.PrepareDownloadedFile(string filePath)
        {
            // The download is moved, with overwrite, to a .exe name so it can be launched as an
            // executable.
            _bootstrapperFilePath = ChangeFileExtension(filePath, "exe");
            _tempDirectory = _fileManager.GetWindowsTempFileName();
            FileExecutionOptions executionOptions = new FileExecutionOptions
            {
                Arguments = "/q /x:\"" + _tempDirectory + "\""
            };

            int? exitCode = _launcher.ExecuteFile(_bootstrapperFilePath, executionOptions).ExitCode;

            // A null exit code, or any non-zero one, counts as failed extraction, and the
            // bootstrapper path is returned instead.
            if (exitCode == 0)
            {
                return Path.Combine(_tempDirectory, SetupFileName);
            }

            return _bootstrapperFilePath;
        }

        string IInstallerBehavior.PrepareArguments(string startProcessArguments)
        {
            return startProcessArguments;
        }

        void IInstallerBehavior.RemoveTemporaryFiles()
        {
            // This deletion sits outside the try, so a failure here propagates; only folder
            // removal failures are logged and swallowed.
            _fileManager.DeleteFile(_bootstrapperFilePath);

            try
            {
                if (_fileManager.DirectoryExists(_tempDirectory))
                {
                    _fileManager.DeleteDirectory(_tempDirectory, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions the extension marks as not catchable are rethrown rather than logged.
                if (!e.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to remove installation media.");
            }
        }

        private string ChangeFileExtension(string filePath, string newExtension)
        {
            string renamedPath = Path.ChangeExtension(filePath, newExtension);

            _fileManager.MoveFile(filePath, renamedPath, true);

            return renamedPath;
        }
    }
}

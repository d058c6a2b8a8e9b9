/*
 * Maintains the per-user user.config files, which the configuration system keeps in one subfolder
 * per application version under a shared parent folder. Each public method finds that parent
 * through GetUserSettingsDirectory, then lists, deletes or edits the version subfolders through
 * IFileManager. Failures other than fatal exception types are logged and swallowed.
 * RepairConfigIfRequired reacts only to a configuration parse error: it deletes the broken file
 * and upgrades the settings.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Logger;
using CymeNia.Common.Properties;
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Common.Configuration
{
    [UsedImplicitly]
    public class UserSettingsManager : IUserSettingsManager
    {
        #region Constants

        private const string UserConfigFileName = "user.config";

        #endregion

        #region Fields

        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly IFileManager _fileManager;

        #endregion

        #region Constructors

        public UserSettingsManager (IEnvironmentInfoService environmentInfoService, IFileManager fileManager)
        {
            _environmentInfoService = environmentInfoService;
            _fileManager = fileManager;
        }

        #endregion

        #region Implementation of IUserSettingsManager

        public void RemoveFutureAppVersionsSettings ()
        {
            var currentVersion = _environmentInfoService.ApplicationVersion;

            try
            {
                var userSettingsDirectoryPath = GetUserSettingsDirectory();
                _fileManager.GetDirectories(userSettingsDirectoryPath).ForEach(directory =>
                {
                    var versionDirectoryName = Path.GetFileName(directory);
                    // Version.Parse throws on a name that is not a version, which ends the loop at
                    // that folder. The catch below logs it, and later folders are not visited.
                    if (versionDirectoryName != null && Version.Parse(versionDirectoryName) > currentVersion)
                    {
                        _fileManager.DeleteDirectory(directory, true);
                    }
                });
            }
            catch (Exception ex)
            {
                if (!ex.IsCatchableExceptionType()) throw;

                LoggerContext.Current.LogError("Can't remove user.config files from future versions of application.", ex);
            }
        }

        /// <summary>
        /// Removes the whole parent folder, which holds the settings of every version, not only the
        /// current one.
        /// </summary>
        public void CleanupSettings ()
        {
            try
            {
                var userSettingsDirectoryPath = GetUserSettingsDirectory();
                if (_fileManager.DirectoryExists(userSettingsDirectoryPath))
                {
                    _fileManager.DeleteDirectory(userSettingsDirectoryPath, true);
                }
            }
            catch (Exception ex)
            {
                if (!ex.IsCatchableExceptionType()) throw;

                LoggerContext.Current.LogError("Can't remove user.config files.", ex);
            }
        }

        public OperationResult<string> GetLatestConfigFilePath ()
        {
            try
            {
                var userSettingsDirectoryPath = GetUserSettingsDirectory();

                var latestVersion = _fileManager.GetDirectories(userSettingsDirectoryPath)
                    .Select(d =>
                    {
                        Version version;
                        if (!Version.TryParse(Path.GetFileName(d), out version)) return null;
                        return version;
                    })
                    .OrderBy(v => v)
                    .Where(v => v != null)
                    .LastOrDefault();

                // The path is built from the version and not checked on disk. The string converts
                // implicitly to a successful result.
                return latestVersion != null
                    ? Path.Combine(userSettingsDirectoryPath, latestVersion.ToString(), UserConfigFileName)
                    : OperationResult<string>.CreateUnsuccessful();
            }
            catch (Exception ex)
            {
                if (!ex.IsCatchableExceptionType()) throw;

                LoggerContext.Current.LogError("Can't get max user.config file.", ex);
                return OperationResult<string>.CreateUnsuccessful();
            }
        }

        /// <summary>
        /// Opening the per-user configuration makes the user.config files get parsed. Only a
        /// ConfigurationErrorsException is treated as corruption; any other exception reaches the
        /// caller.
        /// </summary>
        public void RepairConfigIfRequired ()
        {
            try
            {
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException ex)
            {
                DeleteCorruptedConfig(ex);
            }
        }

        public void RestoreConfigFileAttributesIfRequired ()
        {
            try
            {
                var userSettingsDirectoryPath = GetUserSettingsDirectory();
                _fileManager.GetDirectories(userSettingsDirectoryPath).ForEach(directory =>
                {
                    var userSettingsFilePath = Path.Combine(directory, UserConfigFileName);
                    // Clears ReadOnly and Hidden on the user.config of every version subfolder, so
                    // those files can be written again.
                    _fileManager.RemoveFileAttributes(userSettingsFilePath, FileAttributes.ReadOnly | FileAttributes.Hidden);
                });
            }
            catch (Exception ex)
            {
                if (!ex.IsCatchableExceptionType()) throw;

                LoggerContext.Current.LogError("Can't restore user.config file attributes.", ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The per-user FilePath ends in a version folder followed by user.config. Two
        /// GetDirectoryName calls strip the file name and then the version folder, leaving the
        /// parent that holds all versions.
        /// </summary>
        private static string GetUserSettingsDirectory ()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            var userSettingsFilePath = config.FilePath;

            return Path.GetDirectoryName(Path.GetDirectoryName(userSettingsFilePath));
        }

        /// <summary>
        /// Takes the broken file's path from the exception or, failing that, from an inner
        /// ConfigurationErrorsException. Only a path that exists is deleted, and then Upgrade
        /// rebuilds user settings from the previous version's values.
        /// </summary>
        private static void DeleteCorruptedConfig (ConfigurationErrorsException ex)
        {
            var errorConfigurationFilePath = string.Empty;

            // returns the path of the configuration file that has the error
            if (!string.IsNullOrEmpty(ex.Filename))
            {
                errorConfigurationFilePath = ex.Filename;
            }
            else
            {
                // if the Filename property is empty, you can also search
                // for the error in the inner exception.
                var inner = ex.InnerException as ConfigurationErrorsException;
                if (!string.IsNullOrEmpty(inner?.Filename))
                {
                    errorConfigurationFilePath = inner.Filename;
                }
            }

            // Delete the configuration file and upgrade the settings
            if (File.Exists(errorConfigurationFilePath))
            {
                File.Delete(errorConfigurationFilePath);
                Settings.Default.Upgrade();
            }
        }

        #endregion
    }
}

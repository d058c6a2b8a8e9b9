/*
 * Checks two Common configuration classes against temporary state: CommonConfigManager must read
 * back the upgrade flag it writes. UserSettingsManager must find the newest per-version settings
 * folder, delete folders newer than the running version, and tolerate a malformed user.config.
 */
using System;
using System.Configuration;
using System.IO;
using CymeNia.Common.Configuration;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class ConfigurationTests
    {
        [Fact]
        public void CommonConfigManagerSavesTheUpgradeFlag()
        {
            // Calling the empty method runs TestEnvironment's static constructor first. That moves
            // the registry and app-data paths into temporary folders before CommonConfigManager
            // reads them.
            TestEnvironment.UseTemporaryRegistry();
            var configManager = new CommonConfigManager();

            configManager.IsConfigUpgradeRequired = false;

            Assert.False(configManager.IsConfigUpgradeRequired);
            // Writes true back after the check so that false is not left behind for later tests
            // that read the same setting.
            configManager.IsConfigUpgradeRequired = true;
        }

        [Fact]
        public void UserSettingsManagerKeepsTheLatestVersionAndDropsFutureOnes()
        {
            var environmentInfoService = new EnvironmentInfoService(new RegistryEditor());
            // Mono names the user settings folder after the assembly that opens the configuration.
            var userConfigPath = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath.Replace("CymeNia.Tests", "CymeNia.Common");
            // user.config sits in a folder named after a version, so going up two levels gives the
            // folder that holds all the version folders.
            var settingsDirectory = Path.GetDirectoryName(Path.GetDirectoryName(userConfigPath));
            if (Directory.Exists(settingsDirectory))
            {
                // Starting without that folder makes the next assertion meaningful: with no
                // version folders there is no config path to find.
                Directory.Delete(settingsDirectory, true);
            }

            var userSettingsManager = new UserSettingsManager(environmentInfoService, new FileManager());
            Assert.False(userSettingsManager.GetLatestConfigFilePath().IsSuccessful);

            var currentVersion = environmentInfoService.ApplicationVersion;
            var futureVersion = new Version(currentVersion.Major + 1, 0, 0, 0);
            Directory.CreateDirectory(Path.Combine(settingsDirectory, currentVersion.ToString()));
            Directory.CreateDirectory(Path.Combine(settingsDirectory, futureVersion.ToString()));

            // Before the cleanup, the newest folder wins even though it is newer than the running
            // version.
            Assert.Equal(Path.Combine(settingsDirectory, futureVersion.ToString(), "user.config"), userSettingsManager.GetLatestConfigFilePath().Result);
            userSettingsManager.RemoveFutureAppVersionsSettings();

            Assert.False(Directory.Exists(Path.Combine(settingsDirectory, futureVersion.ToString())));
            Assert.Equal(Path.Combine(settingsDirectory, currentVersion.ToString(), "user.config"), userSettingsManager.GetLatestConfigFilePath().Result);

            // A corrupted user.config is logged, not thrown.
            Directory.CreateDirectory(Path.GetDirectoryName(userConfigPath));
            // The truncated opening tag makes the file malformed XML.
            File.WriteAllText(userConfigPath, "<configuration");
            var exception = Record.Exception(() => userSettingsManager.RemoveFutureAppVersionsSettings());
            // The file is deleted before the assertion so that it does not remain if the assertion
            // fails.
            File.Delete(userConfigPath);
            Assert.Null(exception);
        }
    }
}

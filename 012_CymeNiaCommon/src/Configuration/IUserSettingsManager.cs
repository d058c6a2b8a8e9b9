namespace CymeNia.Common.Configuration
{
    public interface IUserSettingsManager
    {
        void RemoveFutureAppVersionsSettings();

        void CleanupSettings();

        OperationResult<string> GetLatestConfigFilePath();

        void RepairConfigIfRequired();

        void RestoreConfigFileAttributesIfRequired();
    }
}

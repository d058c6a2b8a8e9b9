namespace CymeNia.WindowsServiceManagement.Utility.Common
{
    /// <summary>
    /// Exit code of the utility's install (-i); the values match WindowsServiceInstallationStatus.
    /// </summary>
    public enum WindowsServiceInstallationStatusCode
    {
        Failed = 0,

        SuccessfullyInstalled = 1,

        AlreadyInstalled = 2,
    }
}

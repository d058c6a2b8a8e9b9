namespace CymeNia.WindowsServiceManagement.Utility.Common
{
    /// <summary>
    /// Exit code of the utility's uninstall (-u).
    /// </summary>
    public enum WindowsServiceUninstallationStatusCode
    {
        Failed = 0,

        Succeed = 1,
    }
}

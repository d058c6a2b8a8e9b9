namespace CymeNia.WindowsServiceManagement.Utility.Common
{
    /// <summary>
    /// Exit code of the utility's start (-start).
    /// </summary>
    public enum WindowsServiceStartStatusCode
    {
        Failed = 0,

        Succeed = 1,
    }
}

namespace CymeNia.WindowsServiceManagement.Utility.Common
{
    /// <summary>
    /// Exit code of the utility's stop (-stop).
    /// </summary>
    public enum WindowsServiceStopStatusCode
    {
        Failed = 0,

        Succeed = 1,
    }
}

namespace CymeNia.Common.DownloadManagement
{
    public enum DownloadResult
    {
        Completed,
        Failed,
        Canceled
    }
}

namespace CymeNia.Common.DownloadManagement
{
    public enum DownloadingState
    {
        NotStarted,
        Downloading,
        PausedNoNetwork,
        Failed,
        Completed,
        Canceled
    }
}

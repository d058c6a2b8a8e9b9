using System;

namespace CymeNia.Common.DownloadManagement
{
    public interface IDownloadOperationProgress
    {
        int ProgressPercentage { get; }

        DownloadingState CurrentState { get; }

        event EventHandler<DownloadingProgressChangedEventArgs> DownloadingProgressChanged;

        event EventHandler<DownloadingStateChangedEventArgs> DownloadingStateChanged;
    }
}

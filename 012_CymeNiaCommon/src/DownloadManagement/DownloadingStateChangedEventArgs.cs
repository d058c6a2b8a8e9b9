using System;

namespace CymeNia.Common.DownloadManagement
{
    public sealed class DownloadingStateChangedEventArgs : EventArgs
    {
        public DownloadingState NewState { get; }

        public DownloadingStateChangedEventArgs(DownloadingState newState)
        {
            NewState = newState;
        }
    }
}

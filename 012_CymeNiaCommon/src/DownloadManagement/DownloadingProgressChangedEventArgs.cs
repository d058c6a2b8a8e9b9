using System;

namespace CymeNia.Common.DownloadManagement
{
    public sealed class DownloadingProgressChangedEventArgs : EventArgs
    {
        public int ProgressPercentage { get; }

        public DownloadingProgressChangedEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }
    }
}

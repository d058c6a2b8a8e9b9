using System;

namespace CymeNia.Common.DownloadManagement
{
    public interface IDownloadOperationFactory
    {
        IDownloadOperation Create(Uri sourceUri, string filePath, long totalSizeInBytes);
    }
}

using System;
using System.Threading.Tasks;

namespace CymeNia.Common.DownloadManagement
{
    public interface IFileDownloadManager
    {
        Task<OperationResult<IDownloadOperation>> CreateDownloadAsync(Uri sourceUri, string filePath);
    }
}

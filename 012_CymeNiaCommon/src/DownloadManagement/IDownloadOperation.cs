using System;
using System.Threading.Tasks;

namespace CymeNia.Common.DownloadManagement
{
    public interface IDownloadOperation : IDownloadOperationProgress, IDisposable
    {
        Task<DownloadResult> StartAsync();

        Task CancelAsync();
    }
}

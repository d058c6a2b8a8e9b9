/*
 * Immutable snapshot reported through IProgress: the installation state plus, only when the
 * Installer supplies one, the download operation whose progress can be followed.
 */
using CymeNia.Common.DownloadManagement;

namespace CymeNia.Installation.ThirdParty.Installation
{
    public sealed class InstallationProgress
    {
        public InstallationState State { get; }

        public IDownloadOperationProgress? DownloadOperationProgress { get; }

        public InstallationProgress(InstallationState state, IDownloadOperationProgress? downloadOperationProgress = null)
        {
            State = state;
            DownloadOperationProgress = downloadOperationProgress;
        }
    }
}

/*
 * Contract for one installer: CheckIfInstalled reports the current state, and
 * DownloadAndInstallAsync fetches and runs the setup, reporting progress and returning an
 * InstallationStatus.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty.Installation.Installers;

namespace CymeNia.Installation.ThirdParty.Installation
{
    public interface IInstaller
    {
        bool CheckIfInstalled();
        Task<InstallationStatus> DownloadAndInstallAsync(IProgress<InstallationProgress> progress,
            bool shouldRetryStartDownload = false);
    }
}

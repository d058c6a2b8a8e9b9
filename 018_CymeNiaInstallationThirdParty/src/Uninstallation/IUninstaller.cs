/*
 * Runs one third party's uninstall, reporting progress and returning Succeeded or Failed.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty.Installation;

namespace CymeNia.Installation.ThirdParty.Uninstallation
{
    public interface IUninstaller
    {
        Task<UninstallationStatus> UninstallAsync(IProgress<UninstallationProgress> progress);
    }
}

using System;
using CymeNia.Common;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    /// <summary>
    /// Finds the installed version of one supported application; unsuccessful when it is not installed.
    /// </summary>
    public interface IApplicationInstalledChecker
    {
        SupportedApplication Application { get; }

        OperationResult<Version> TryGetInstalledVersion();
    }
}

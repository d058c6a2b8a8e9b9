/*
 * Carries one snapshot of a multi-application installation run. It records which applications
 * finished, which failed, and which one is in progress, along with that application's version,
 * state, download percentage and pause flag. Every property is get-only and is set once in the
 * constructor, so a new instance is needed each time progress changes.
 */
using System;
using System.Collections.Generic;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation
{
    public class ApplicationsInstallationProgress
    {
        public IReadOnlyCollection<IApplicationController> InstalledApplications { get; }
        public IReadOnlyCollection<IApplicationController> FailedToInstallApplications { get; }
        public IApplicationController CurrentlyInstallingApplication { get; }
        public IApplicationVersionController CurrentlyInstallingApplicationVersion { get; }
        public ApplicationInstallationState CurrentlyInstallingApplicationState { get; }
        public Int32 CurrentlyDownloadingApplicationProgressPercentage { get; }
        public Boolean IsDownloadingPaused { get; }

        /// <summary>
        /// The last two parameters are optional. When they are omitted, the percentage is 0 and
        /// IsDownloadingPaused is false.
        /// </summary>
        public ApplicationsInstallationProgress(IReadOnlyCollection<IApplicationController> installedApplications, IReadOnlyCollection<IApplicationController> failedToInstallApplications,
            IApplicationController currentlyInstallingApplication, IApplicationVersionController currentlyInstallingApplicationVersion, ApplicationInstallationState currentlyInstallingApplicationState,
            Int32 currentlyDownloadingApplicationProgressPercentage = default(Int32), bool isDownloadingPaused = default(bool))
        {
            // The collections and controllers are stored as the same references the caller passed
            // in, without copying them.
            InstalledApplications = installedApplications;
            FailedToInstallApplications = failedToInstallApplications;
            CurrentlyInstallingApplication = currentlyInstallingApplication;
            CurrentlyInstallingApplicationVersion = currentlyInstallingApplicationVersion;
            CurrentlyInstallingApplicationState = currentlyInstallingApplicationState;
            CurrentlyDownloadingApplicationProgressPercentage = currentlyDownloadingApplicationProgressPercentage;
            IsDownloadingPaused = isDownloadingPaused;
        }
    }
}

/*
 * Carries the apps to install into the installation view and a callback back out. The view model
 * calls OnInstallationFinished with the installed and failed lists, and this passes them straight
 * to the delegate supplied by the code that started navigation.
 */
using System;
using System.Collections.Generic;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.UI.ViewModels.ApplicationInstallation
{
    public sealed class ApplicationsInstallationNavigationParameter
    {
        public IReadOnlyCollection<IApplicationController> AppsToInstall { get; }
        /// <summary>
        /// First argument receives installed apps, second the failed ones; both have the same type,
        /// so swapping them would compile without error.
        /// </summary>
        private readonly Action<IReadOnlyCollection<IApplicationController>, IReadOnlyCollection<IApplicationController>> _onInstallationFinishedAction;

        public ApplicationsInstallationNavigationParameter(
            [NotNull] IReadOnlyCollection<IApplicationController> appsToInstall,
            [NotNull] Action<IReadOnlyCollection<IApplicationController>, IReadOnlyCollection<IApplicationController>> onInstallationFinishedAction
            )
        {
            AppsToInstall = appsToInstall;
            _onInstallationFinishedAction = onInstallationFinishedAction;
        }

        public void OnInstallationFinished(
            IReadOnlyCollection<IApplicationController> installedApps,
            IReadOnlyCollection<IApplicationController> failedToInstallApps)
        {
            _onInstallationFinishedAction(installedApps, failedToInstallApps);
        }
    }
}

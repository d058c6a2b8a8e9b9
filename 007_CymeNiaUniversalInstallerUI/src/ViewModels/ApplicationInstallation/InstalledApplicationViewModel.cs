/*
 * Wraps one installed application for a result list. It exposes the app's name, a launch message
 * built by formatting a resource string with that name, a launch flag that starts as true, and a
 * command that launches the app through its controller.
 */
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Resources;
using Prism.Commands;
using Prism.Mvvm;

namespace CymeNia.UniversalInstaller.UI.ViewModels.ApplicationInstallation
{
    public class InstalledApplicationViewModel : BindableBase
    {
        [NotNull] private readonly IApplicationController _applicationController;

        private bool _shouldLaunchAfterInstallation;

        [NotNull] public string Name { get; }

        /// <summary>
        /// Recomputed on every read; the resource string receives the name as its {0} argument.
        /// </summary>
        public string LaunchAppMessage => string.Format(UniversalInstallerResources.LaunchApplication, Name);

        public bool ShouldLaunchAfterInstallation
        {
            get => _shouldLaunchAfterInstallation;
            set => SetProperty(ref _shouldLaunchAfterInstallation, value);
        }
        /// <summary>
        /// Launch calls the controller directly and does not check ShouldLaunchAfterInstallation.
        /// </summary>
        [NotNull] public ICommand LaunchCommand { get; }


        public InstalledApplicationViewModel([NotNull] IApplicationController applicationController)
        {
            _applicationController = applicationController;

            Name = applicationController.Name;
            ShouldLaunchAfterInstallation = true;

            LaunchCommand = new DelegateCommand(Launch);
        }

        private void Launch()
        {
            _applicationController.LaunchApplication();
        }
    }
}

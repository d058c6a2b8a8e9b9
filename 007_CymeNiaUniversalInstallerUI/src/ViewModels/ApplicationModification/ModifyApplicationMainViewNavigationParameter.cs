/*
 * Bundles the application with three callbacks used by the main modification view. Cancel,
 * InstallDrivers and UninstallDrivers each invoke their delegate directly, so a null delegate
 * passed to the constructor throws NullReferenceException only when its method is called.
 * ModifyApplicationDialogViewModel supplies these delegates.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.UI.ViewModels.ApplicationModification
{
    public class ModifyApplicationMainViewNavigationParameter
    {
        public IApplicationController Application { get; }

        private readonly Action _cancelAction;
        private readonly Action _installDriversAction;
        private readonly Action _uninstallDriversAction;

        public ModifyApplicationMainViewNavigationParameter(
            [NotNull] IApplicationController application, 
            Action cancelAction, 
            Action installDriversAction,
            Action uninstallDriversAction)
        {
            Application = application;
            _cancelAction = cancelAction;
            _installDriversAction = installDriversAction;
            _uninstallDriversAction = uninstallDriversAction;
        }

        public void Cancel()
        {
            _cancelAction();
        }

        public void InstallDrivers()
        {
            _installDriversAction();
        }

        public void UninstallDrivers()
        {
            _uninstallDriversAction();
        }
    }
}

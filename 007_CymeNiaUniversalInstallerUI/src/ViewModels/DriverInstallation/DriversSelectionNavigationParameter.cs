/*
 * Carries the caller's inputs for the driver selection screen: whether the user may continue with
 * nothing selected, an optional driver to preselect, and two callbacks. OnDriversSelected and
 * Cancel just forward to those callbacks, so the caller decides what happens next.
 */
using System;
using System.Collections.Generic;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Installation.ThirdParty;

namespace CymeNia.UniversalInstaller.UI.ViewModels.DriverInstallation
{
    public class DriversSelectionNavigationParameter
    {
        private readonly Action<IReadOnlyCollection<ThirdParties>> _onDriversSelectedAction;
        private readonly Action _cancelAction;
        
        public bool CanProceedWithoutSelectingDrivers { get; }

        public ThirdParties? MarkedToInstallByRequest { get; }

        /// <summary>
        /// markedByRequestDriver defaults to null, which means no driver is preselected. The
        /// callbacks are stored as given and are only called later.
        /// </summary>
        public DriversSelectionNavigationParameter(Action<IReadOnlyCollection<ThirdParties>> onDriversSelectedAction, Action cancelAction, bool canProceedWithoutSelectingDrivers, ThirdParties? markedByRequestDriver = null)
        {
            _onDriversSelectedAction = onDriversSelectedAction;
            _cancelAction = cancelAction;
            
            CanProceedWithoutSelectingDrivers = canProceedWithoutSelectingDrivers;
            MarkedToInstallByRequest = markedByRequestDriver;
        }

        public void OnDriversSelected(IReadOnlyCollection<ThirdParties> drivers)
        {
            _onDriversSelectedAction(drivers);
        }

        public void Cancel()
        {
            _cancelAction();
        }
    }
}

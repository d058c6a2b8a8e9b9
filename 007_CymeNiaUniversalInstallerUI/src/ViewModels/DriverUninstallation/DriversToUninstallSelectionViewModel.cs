/*
 * Lists the installed drivers that can be uninstalled and lets the user pick which ones to remove.
 * On navigation it reads a DriversSelectionNavigationParameter and builds one view model for each
 * installed supported driver. It then folds the ID card scanner drivers into a single composite
 * entry and sorts the result. Marking or unmarking any driver, including one inside the composite,
 * re-evaluates the uninstall command. That command passes the marked ThirdParties values back
 * through the parameter, and cancelling also goes back through the parameter.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.DriverUninstallation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using CymeNia.Common.Annotations;
    using CymeNia.Common.Extensions;
    using CymeNia.Installation.ThirdParty;
    using CymeNia.UniversalInstaller.Foundation.Interfaces;
    using CymeNia.UniversalInstaller.Resources;
    using CymeNia.UniversalInstaller.UI.Navigation;
    using CymeNia.UniversalInstaller.UI.ViewModels.DriverInstallation;
    using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
    using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories;
    using Prism.Commands;
    using Prism.Mvvm;
    using Prism.Regions;

    [UsedImplicitly]
    public class DriversToUninstallSelectionViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Drivers whose ThirdParty value is in this array are shown together under one composite
        /// entry instead of as separate rows.
        /// </summary>
        private static readonly ThirdParties[] IdCardScanners = { ThirdParties.AmbirDs687IdCardScanner, ThirdParties.AmbirDs687ixIdCardScanner };

        private readonly IDriverViewModelFactory _driverViewModelFactory;
        private readonly IDriverInstallationService _driverInstallationService;
        private readonly ObservableCollection<DriverViewModelBase> _drivers;
        private DriversSelectionNavigationParameter _navigationParameter;
        private readonly DelegateCommand _uninstallCommand;
        private bool _showNoDriversMessage;

        /// <summary>
        /// Flattens the list to leaf drivers: top-level DriverViewModel items first, then the
        /// children of each composite entry. This way, marks set inside the scanner group count for
        /// the command and for the selection.
        /// </summary>
        private IEnumerable<DriverViewModel> ThirdPartyDrivers => _drivers.OfType<DriverViewModel>().Concat(_drivers.OfType<UninstallCompositeDriverViewModel>().SelectMany(cd => cd.ThirdPartiesDrivers));

        public IEnumerable<DriverViewModelBase> Drivers => _drivers;

        public bool ShowNoDriversMessage
        {
            get => _showNoDriversMessage;
            private set => SetProperty(ref _showNoDriversMessage, value);
        }

        public ICommand CancelCommand { get; }

        public ICommand UninstallCommand => _uninstallCommand;

        public DriversToUninstallSelectionViewModel(
            IDriverViewModelFactory driverViewModelFactory,
            IDriverInstallationService driverInstallationService)
        {
            this._driverViewModelFactory = driverViewModelFactory;
            this._driverInstallationService = driverInstallationService;
            this._drivers = new ObservableCollection<DriverViewModelBase>();
            this.CancelCommand = new DelegateCommand(this.Cancel);
            // Enabled only while at least one leaf driver is marked. Marking changes don't reach
            // the command by themselves, so the IsMarkedChanged handlers raise CanExecuteChanged.
            this._uninstallCommand = new DelegateCommand(this.Uninstall, () => ThirdPartyDrivers.Any(d => d.IsMarked));
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            this._navigationParameter = navigationContext.GetParameter<DriversSelectionNavigationParameter>();
            this.UpdateDriversList();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void UpdateDriversList()
        {
            // Detaches from the current leaves before the list is replaced. Old view models then
            // stop driving the command, and a handler is not attached twice if the same instances
            // come back.
            this.ThirdPartyDrivers.ForEach(d => d.IsMarkedChanged -= this.OnDriverIsMarkedChanged);

            this._drivers.Clear();
            var driversViewModels = this.GetDriversViewModels();
            this._drivers.AddRange(driversViewModels);

            this.ThirdPartyDrivers.ForEach(d => d.IsMarkedChanged += this.OnDriverIsMarkedChanged);

            this._uninstallCommand.RaiseCanExecuteChanged();

            // An empty list means no supported driver is installed.
            ShowNoDriversMessage = this._drivers.Count == 0;
        }

        private void Uninstall()
        {
            // Example: with a top-level driver A and a scanner B inside the composite both marked,
            // the list is [A, B], because top-level leaves come before composite children.
            var selectedDrivers = this.ThirdPartyDrivers.Where(d => d.IsMarked).Select(d => d.ThirdParty).ToList();
            this._navigationParameter.OnDriversSelected(selectedDrivers);
        }

        private void Cancel()
        {
            this._navigationParameter.Cancel();
        }

        private void OnDriverIsMarkedChanged(object sender, EventArgs e)
        {
            this._uninstallCommand.RaiseCanExecuteChanged();
        }

        private IReadOnlyCollection<DriverViewModelBase> GetDriversViewModels()
        {
            var result = new List<DriverViewModelBase>();

            var installedDrivers = this._driverInstallationService.SupportedDrivers
                .Select(this._driverViewModelFactory.CreateFrom)
                .Where(d => d.IsInstalled)
                .ToList();
            // If no scanner driver is installed, no composite is made and nothing is removed.
            // Otherwise the matched drivers move into the composite and are taken out of the flat
            // list, so each one shows only once.
            var idCardScannersdrivers = installedDrivers.Where(d => IdCardScanners.Contains(d.ThirdParty)).ToList();
            if (idCardScannersdrivers.Any())
            {
                var compositeDriver = new UninstallCompositeDriverViewModel(UniversalInstallerResources.IdCardScanner, idCardScannersdrivers);

                installedDrivers.RemoveAll(idCardScannersdrivers.Contains);
                result.Add(compositeDriver);
            }

            result.AddRange(installedDrivers);

            // Display order comes from DriverSorting, so adding the composite first does not by
            // itself place it at the top.
            result = DriverSorting.Apply(result).ToList();

            return result;
        }
    }
}

/*
 * Backs the screen where the user picks drivers to install. On navigation it rebuilds the list
 * from the service's supported drivers, groups the ID card scanners into one composite entry, and
 * preselects the requested driver. It also rewires the IsMarked handlers so that NextCommand's
 * enabled state follows the marks. Next and Cancel use the parameter that OnNavigatedTo stores.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CymeNia.Common;
using CymeNia.Common.Extensions;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.Navigation;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using CymeNia.Installation.ThirdParty;
using CymeNia.Common.Annotations;

namespace CymeNia.UniversalInstaller.UI.ViewModels.DriverInstallation
{
    [UsedImplicitly]
    public class DriversToInstallSelectionViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// The drivers in this list are shown together under one composite entry rather than as
        /// separate rows.
        /// </summary>
        private static readonly ThirdParties[] IdCardScanners = new[]
        {
            ThirdParties.AmbirDs687IdCardScanner,
            ThirdParties.AmbirDs687ixIdCardScanner,
        };

        private readonly IDriverViewModelFactory _driverViewModelFactory;
        private readonly IDriverInstallationService _driverInstallationService;
        private readonly ObservableCollection<DriverViewModelBase> _drivers;
        private DriversSelectionNavigationParameter _navigationParameter;
        private readonly DelegateCommand _nextCommand;

        /// <summary>
        /// Combines the top-level drivers with the children of each composite entry, so marks and
        /// handlers also reach the scanner drivers.
        /// </summary>
        private IEnumerable<DriverViewModel> ThirdPartyDrivers =>
            _drivers
                .OfType<DriverViewModel>()
                .Concat(_drivers.OfType<InstallCompositeDriverViewModel>().SelectMany(cd => cd.ThirdPartiesDrivers));

        public IReadOnlyCollection<DriverViewModelBase> Drivers => _drivers;
        public ICommand CancelCommand { get; }
        public ICommand NextCommand => _nextCommand;

        public DriversToInstallSelectionViewModel(IDriverViewModelFactory driverViewModelFactory,
            IDriverInstallationService driverInstallationService)
        {
            _driverViewModelFactory = driverViewModelFactory;
            _driverInstallationService = driverInstallationService;
            _drivers = new ObservableCollection<DriverViewModelBase>();

            CancelCommand = new DelegateCommand(Cancel);
            _nextCommand = new DelegateCommand(Next, CheckIfCanProceed);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _navigationParameter = navigationContext.GetParameter<DriversSelectionNavigationParameter>();

            UpdateDriversList();
            // Only the first matching driver is marked. This runs after UpdateDriversList has
            // attached the IsMarkedChanged handlers.
            DriverViewModel markedToInstallDriver = ThirdPartyDrivers.FirstOrDefault(d => d.ThirdParty == _navigationParameter.MarkedToInstallByRequest);
            
            if (markedToInstallDriver != null)
                markedToInstallDriver.IsMarked = true;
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
            // Handlers are taken off the old items before the list is cleared, so a repeat
            // navigation does not leave them subscribed. The new items are subscribed after they
            // are added.
            ThirdPartyDrivers.ForEach(d => d.IsMarkedChanged -= OnDriverIsMarkedChanged);
            _drivers.Clear();
            _drivers.AddRange(GetDriversViewModels());
            ThirdPartyDrivers.ForEach(d => d.IsMarkedChanged += OnDriverIsMarkedChanged);

            _nextCommand.RaiseCanExecuteChanged();
        }

        private void Next()
        {
            // A marked driver is passed on even when it is already installed, although
            // CheckIfCanProceed does not count it.
            List<ThirdParties> drivers = ThirdPartyDrivers.Where(d => d.IsMarked).Select(d => d.ThirdParty).ToList();
            _navigationParameter.OnDriversSelected(drivers);
        }

        /// <summary>
        /// Example: with CanProceedWithoutSelectingDrivers false and the only marked driver already
        /// installed, this returns false. Marking one uninstalled driver makes it true. It is also
        /// false before the first navigation.
        /// </summary>
        private bool CheckIfCanProceed()
        {
            if (_navigationParameter == null)
                return false;

            return _navigationParameter.CanProceedWithoutSelectingDrivers
                   || ThirdPartyDrivers.Any(d => !d.IsInstalled && d.IsMarked);
        }

        private void Cancel()
        {
            _navigationParameter.Cancel();
        }

        private void OnDriverIsMarkedChanged(object sender, System.EventArgs e)
        {
            _nextCommand.RaiseCanExecuteChanged();
        }

        private IReadOnlyCollection<DriverViewModelBase> GetDriversViewModels()
        {
            List<DriverViewModel> entries = _driverInstallationService.SupportedDrivers.Select(_driverViewModelFactory.CreateFrom).ToList();

            List<DriverViewModel> idCardScannerDrivers = entries.Where(d => IdCardScanners.Contains(d.ThirdParty)).ToList();
            var scannersItem = new InstallCompositeDriverViewModel(UniversalInstallerResources.IdCardScanner, idCardScannerDrivers);

            // The scanners now live only inside the composite, so removing them here keeps each
            // driver in the list once.
            entries.RemoveAll(idCardScannerDrivers.Contains);

            // The composite is added even when no scanner is supported, and DriverSorting.Apply
            // sets the final order.
            return DriverSorting.Apply(new List<DriverViewModelBase>(entries) { scannersItem }).ToList();
        }
    }
}

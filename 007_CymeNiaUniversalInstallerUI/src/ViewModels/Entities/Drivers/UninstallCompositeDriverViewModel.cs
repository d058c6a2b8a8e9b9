/*
 * An uninstall-mode composite that keeps the base child views, so every child takes part in
 * marking whatever its install state. It starts unmarked and collects leaves recursively. The Cast
 * throws if a nested composite is of another type.
 */
using System.Collections.Generic;
using System.Linq;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    public sealed class UninstallCompositeDriverViewModel : CompositeDriverBaseViewModel
    {
        public UninstallCompositeDriverViewModel(string displayName, IReadOnlyCollection<DriverViewModelBase> drivers)
            : base(displayName, drivers)
        {
            IsMarked = false;
        }

        protected override IReadOnlyCollection<DriverViewModel> GetThirdPartyDrivers()
        {
            List<DriverViewModel> thirdPartyDrivers = new List<DriverViewModel>(DriverViewModels);

            foreach (var compositeDriver in CompositeDriverViewModels.Cast<UninstallCompositeDriverViewModel>())
            {
                thirdPartyDrivers.AddRange(compositeDriver.ThirdPartiesDrivers);
            }

            return thirdPartyDrivers;
        }
    }
}

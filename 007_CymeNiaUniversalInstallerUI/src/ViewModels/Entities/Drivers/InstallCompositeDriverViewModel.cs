/*
 * An install-mode composite. Only children that are not yet installed take part in marking and in
 * the tri-state recomputation, visited in reverse order. GetThirdPartyDrivers bypasses that filter
 * through base, so it lists every leaf, recursively. The node starts unmarked.
 */
using System.Collections.Generic;
using System.Linq;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    public sealed class InstallCompositeDriverViewModel : CompositeDriverBaseViewModel
    {
        protected override IEnumerable<DriverViewModel> DriverViewModels => base.DriverViewModels.Reverse().Where(d => !d.IsInstalled);
        protected override IEnumerable<CompositeDriverBaseViewModel> CompositeDriverViewModels => base.CompositeDriverViewModels.Reverse().Where(cd => !cd.IsInstalled);

        /// <summary>
        /// Looks at all children, including the installed ones that the filtered views exclude.
        /// </summary>
        public bool IsAnyDriverInstalled => Drivers.Any(d => d.IsInstalled);

        public InstallCompositeDriverViewModel(string displayName, IReadOnlyCollection<DriverViewModelBase> drivers)
            : base(displayName, drivers)
        {
            // The mark starts as null, so setting false is a real change and pushes false to the
            // participating children.
            IsMarked = false;
        }

        protected override IReadOnlyCollection<DriverViewModel> GetThirdPartyDrivers()
        {
            List<DriverViewModel> thirdPartyDrivers = new List<DriverViewModel>(base.DriverViewModels);

            // The Cast throws if a nested composite is not an InstallCompositeDriverViewModel.
            foreach (var compositeDriver in base.CompositeDriverViewModels.Cast<InstallCompositeDriverViewModel>())
            {
                thirdPartyDrivers.AddRange(compositeDriver.ThirdPartiesDrivers);
            }

            return thirdPartyDrivers;
        }
    }
}

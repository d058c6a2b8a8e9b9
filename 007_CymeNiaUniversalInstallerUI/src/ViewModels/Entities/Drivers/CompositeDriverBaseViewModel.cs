/*
 * Keeps a tri-state mark over a tree of drivers. Setting IsMarked to true or false pushes the
 * value down to the participating children. Any child's IsMarkedChanged bubbles up through
 * OnDriverMarkChanged and recomputes this node as true, false or null for a mix. Handlers are
 * detached during the push-down, so children do not recompute the parent midway. A composite
 * counts as installed only when all its children are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeNia.Common.Extensions;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    public abstract class CompositeDriverBaseViewModel : DriverViewModelBase
    {
        /// <summary>
        /// Virtual filtered views that marking, subscription and recomputation all use, so a
        /// subclass override decides which children take part.
        /// </summary>
        protected virtual IEnumerable<DriverViewModel> DriverViewModels => Drivers.OfType<DriverViewModel>();
        protected virtual IEnumerable<CompositeDriverBaseViewModel> CompositeDriverViewModels => Drivers.OfType<CompositeDriverBaseViewModel>();

        public IReadOnlyCollection<DriverViewModelBase> Drivers { get; }

        private bool? _isMarked;
        public bool? IsMarked
        {
            get { return _isMarked; }
            set
            {
                if (SetProperty(ref _isMarked, value))
                {
                    // Null means a mixed state and only ever comes from the children, so it is not
                    // pushed down.
                    if (value.HasValue)
                    {
                        MarkChildDrivers(value.Value);
                    }

                    // Raised after the children are updated, so a listening parent composite sees
                    // their final state.
                    IsMarkedChanged.RaiseEvent(this);
                }
            }
        }

        public event EventHandler IsMarkedChanged;

        /// <summary>
        /// Drivers must be assigned before subscribing, because the child views enumerate it. An
        /// empty collection makes IsInstalled true, because All is true on no elements.
        /// </summary>
        protected CompositeDriverBaseViewModel(string displayName, IReadOnlyCollection<DriverViewModelBase> drivers)
            : base(displayName, drivers.All(d => d.IsInstalled))
        {
            Drivers = drivers;
            SubscribeToDriversMarkedEvents();
        }

        public IReadOnlyCollection<DriverViewModel> ThirdPartiesDrivers => GetThirdPartyDrivers();

        protected abstract IReadOnlyCollection<DriverViewModel> GetThirdPartyDrivers();

        /// <summary>
        /// Unsubscribes first so that each child's change does not trigger SetIsMarkedFromChildren
        /// on a half-updated set.
        /// </summary>
        private void MarkChildDrivers(bool isMarked)
        {
            UnsubscribeFromDriversMarkedEvents();

            DriverViewModels.ForEach(d => d.IsMarked = isMarked);
            CompositeDriverViewModels.ForEach(cd => cd.IsMarked = isMarked);

            SubscribeToDriversMarkedEvents();
        }

        private void SubscribeToDriversMarkedEvents()
        {
            DriverViewModels.ForEach(d => d.IsMarkedChanged += OnDriverMarkChanged);
            CompositeDriverViewModels.ForEach(cd => cd.IsMarkedChanged += OnDriverMarkChanged);
        }

        private void UnsubscribeFromDriversMarkedEvents()
        {
            DriverViewModels.ForEach(d => d.IsMarkedChanged -= OnDriverMarkChanged);
            CompositeDriverViewModels.ForEach(cd => cd.IsMarkedChanged -= OnDriverMarkChanged);
        }

        private void OnDriverMarkChanged(object sender, EventArgs e)
        {
            SetIsMarkedFromChildren();
        }

        /// <summary>
        /// A nested composite in mixed state makes this node mixed. All leaves and composites true
        /// gives true; all false gives false; anything else gives null. For example, two leaves
        /// with one marked give null. With no participating children, the true branch wins.
        /// </summary>
        private void SetIsMarkedFromChildren()
        {
            bool isAnyCompositeDriverChildNull = CompositeDriverViewModels.Any(cd => cd.IsMarked == null);

            if (isAnyCompositeDriverChildNull)
            {
                IsMarked = null;
                return;
            }

            bool driverChildMarkStatusesAreEqual = DriverViewModels.All(d => d.IsMarked);

            if (driverChildMarkStatusesAreEqual)
            {
                bool areAllCompositeChildrenMarked = CompositeDriverViewModels.All(cd => cd.IsMarked ?? false);

                if (areAllCompositeChildrenMarked)
                {
                    IsMarked = true;
                    return;
                }
            }

            driverChildMarkStatusesAreEqual = DriverViewModels.All(d => !d.IsMarked);

            if (driverChildMarkStatusesAreEqual)
            {
                bool areAllCompositeChildrenUnmarked = CompositeDriverViewModels.All(cd => cd.IsMarked == false);

                if (areAllCompositeChildrenUnmarked)
                {
                    IsMarked = false;
                    return;
                }
            }

            IsMarked = null;
        }
    }
}

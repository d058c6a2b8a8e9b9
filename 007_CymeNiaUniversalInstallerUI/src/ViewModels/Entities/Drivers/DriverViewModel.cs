/*
 * A leaf driver for one third-party device with a plain two-state mark. IsMarkedChanged fires only
 * on an actual change. Parent composites subscribe to it to recompute their own tri-state mark.
 */
using CymeNia.Common.Extensions;
using CymeNia.Installation.ThirdParty;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    public class DriverViewModel : DriverViewModelBase
    {
        public ThirdParties ThirdParty { get; }

        private bool _isMarked;
        public bool IsMarked
        {
            get { return _isMarked; }
            set
            {
                if (SetProperty(ref _isMarked, value))
                {
                    IsMarkedChanged.RaiseEvent(this);
                }
            }
        }

        public event System.EventHandler IsMarkedChanged;

        public DriverViewModel(ThirdParties thirdParty, string displayName, bool isInstalled)
            : base(displayName, isInstalled)
        {
            ThirdParty = thirdParty;
        }
    }
}

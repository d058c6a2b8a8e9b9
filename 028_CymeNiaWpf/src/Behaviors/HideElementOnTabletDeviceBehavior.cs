/*
 * Passes the current environment's tablet-device flag, read once at construction, to
 * HideElementBehavior.
 */
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class HideElementOnTabletDeviceBehavior : HideElementBehavior
    {
        public HideElementOnTabletDeviceBehavior()
            : base(EnvironmentInfoServiceContext.Current.IsTabletDevice)
        {
        }
    }
}

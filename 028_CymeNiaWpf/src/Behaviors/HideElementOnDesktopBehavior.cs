/*
 * Collapses the element when it loads unless the environment service reports a tablet device; that
 * check runs once per instance, at construction.
 */
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class HideElementOnDesktopBehavior : HideElementBehavior
    {
        public HideElementOnDesktopBehavior()
            : base(!EnvironmentInfoServiceContext.Current.IsTabletDevice)
        {
        }
    }
}

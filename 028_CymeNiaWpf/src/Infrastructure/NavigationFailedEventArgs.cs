/*
 * Event data naming the region and the view whose navigation failed; both values are fixed at
 * construction.
 */
using System;

namespace CymeNia.Wpf.Infrastructure
{
    public sealed class NavigationFailedEventArgs : EventArgs
    {
        public string RegionName { get; }
        public string ViewName { get; }

        public NavigationFailedEventArgs(string regionName, string viewName)
        {
            RegionName = regionName;
            ViewName = viewName;
        }
    }
}

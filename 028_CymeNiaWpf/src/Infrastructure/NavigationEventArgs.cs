/*
 * Event data naming the region and view involved in a navigation, with its parameter dictionary.
 * The dictionary is stored as given, not copied, so its contents can still change.
 */
using System;
using System.Collections.Generic;

namespace CymeNia.Wpf.Infrastructure
{
    public sealed class NavigationEventArgs : EventArgs
    {
        public string RegionName { get; }
        public string ViewName { get; }
        public IDictionary<string, object> Parameters { get; }

        public NavigationEventArgs(string regionName, string viewName, IDictionary<string, object> parameters)
        {
            RegionName = regionName;
            ViewName = viewName;
            Parameters = parameters;
        }
    }
}

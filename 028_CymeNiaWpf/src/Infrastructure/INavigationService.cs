/*
 * Contract for region-based navigation. Views are registered to named regions, optionally under a
 * parent view, and are then reached by target name with key-value parameters. Events are raised
 * before navigation, after it and on failure. History is kept per region, with operations to go
 * back, clear it or drop its last page, and callers can set a sort order for a region's views.
 */
using System;
using System.Collections.Generic;

namespace CymeNia.Wpf.Infrastructure
{
    public interface INavigationService
    {
        event EventHandler<NavigationEventArgs> Navigating;

        event EventHandler<NavigationEventArgs> Navigated;

        event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        void RegisterViewWithRegion(string regionName, Type viewType, Type parentView = null);

        bool Navigate(string target, params KeyValuePair<string, object>[] parameters);

        bool Navigate(string regionName, string target, params KeyValuePair<string, object>[] parameters);

        string GetActiveViewNameBy(string regionName);

        bool GoBack();

        void ClearNavigationHistory();

        void ClearNavigationHistory(string regionName);

        void RemoveLastPageFromHistory(string regionName);

        string PreviewViewName(string regionName);

        void DefineRegionSortComparison(string regionName, Comparison<object> comparison);
    }
}

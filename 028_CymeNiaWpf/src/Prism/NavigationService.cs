using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CymeNia.Common.Annotations;
using CymeNia.Common.Logger;
using CymeNia.Wpf.Infrastructure;
using Prism.Regions;

namespace CymeNia.Wpf.Prism
{
    /// <summary>
    /// Navigates the regions of one region manager (the one attached to the main window). A target
    /// is a view name; its type comes from RegisterViewWithRegion or else from the
    /// ViewViewModelTypeResolver. Views and view models are created by the resolver the program
    /// hands in, and a view that is an IView gets its view model as DataContext. Each region keeps
    /// a journal of the pages shown before its current one, for GoBack.
    /// </summary>
    [UsedImplicitly]
    public class NavigationService : INavigationService
    {
        private readonly IRegionManager _regionManager;
        private readonly ViewViewModelTypeResolver _viewViewModelTypeResolver;
        private readonly Func<Type, object> _resolver;
        private readonly Dictionary<string, (string RegionName, Type ViewType)> _registrations = new Dictionary<string, (string, Type)>();
        /// <summary>
        /// Per region, the pages navigated to, the current one last.
        /// </summary>
        private readonly Dictionary<string, List<(string ViewName, KeyValuePair<string, object>[] Parameters)>> _journals =
            new Dictionary<string, List<(string, KeyValuePair<string, object>[])>>();
        private readonly ConditionalWeakTable<object, string> _viewNames = new ConditionalWeakTable<object, string>();
        /// <summary>
        /// The regions navigated, the one navigated last at the end. GoBack goes back in the last
        /// one that has a page to go back to, so a page that navigates a region of its own can
        /// still be left.
        /// </summary>
        private readonly List<string> _navigatedRegionNames = new List<string>();

        public event EventHandler<NavigationEventArgs> Navigating;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public NavigationService(IRegionManager regionManager, ViewViewModelTypeResolver viewViewModelTypeResolver, Func<Type, object> resolver)
        {
            _regionManager = regionManager;
            _viewViewModelTypeResolver = viewViewModelTypeResolver;
            _resolver = resolver;
        }

        /// <summary>
        /// Registers the view under its type name, so Navigate(target) finds its region. The parent
        /// view (the one holding the region) is not needed: regions are looked up by name.
        /// </summary>
        public void RegisterViewWithRegion(string regionName, Type viewType, Type parentView = null)
        {
            _registrations[viewType.Name] = (regionName, viewType);
        }

        public bool Navigate(string target, params KeyValuePair<string, object>[] parameters)
        {
            _registrations.TryGetValue(target, out var registration);
            return Navigate(registration.RegionName, target, parameters);
        }

        public bool Navigate(string regionName, string target, params KeyValuePair<string, object>[] parameters)
        {
            return Navigate(regionName, target, parameters, true);
        }

        public string GetActiveViewNameBy(string regionName)
        {
            if (!_regionManager.Regions.ContainsRegionWithName(regionName))
            {
                return null;
            }

            var activeView = _regionManager.Regions[regionName].ActiveViews.FirstOrDefault();
            return activeView != null && _viewNames.TryGetValue(activeView, out var viewName) ? viewName : null;
        }

        public bool GoBack()
        {
            var regionName = _navigatedRegionNames.LastOrDefault(name => GetJournal(name).Count >= 2);
            if (regionName == null)
            {
                return false;
            }

            var journal = GetJournal(regionName);
            var previousPage = journal[journal.Count - 2];
            if (!Navigate(regionName, previousPage.ViewName, previousPage.Parameters, false))
            {
                return false;
            }

            journal.RemoveAt(journal.Count - 1);
            return true;
        }

        public void ClearNavigationHistory()
        {
            foreach (var regionName in _journals.Keys.ToList())
            {
                ClearNavigationHistory(regionName);
            }
        }

        /// <summary>
        /// Keeps the current page, so a later navigation in the region has nothing to go back to.
        /// </summary>
        public void ClearNavigationHistory(string regionName)
        {
            var journal = GetJournal(regionName);
            journal.RemoveRange(0, Math.Max(0, journal.Count - 1));
        }

        /// <summary>
        /// Drops the page GoBack would return to.
        /// </summary>
        public void RemoveLastPageFromHistory(string regionName)
        {
            var journal = GetJournal(regionName);
            if (journal.Count >= 2)
            {
                journal.RemoveAt(journal.Count - 2);
            }
        }

        /// <summary>
        /// The name of the page GoBack would return to in the region, or null.
        /// </summary>
        public string PreviewViewName(string regionName)
        {
            var journal = GetJournal(regionName);
            return journal.Count >= 2 ? journal[journal.Count - 2].ViewName : null;
        }

        public void DefineRegionSortComparison(string regionName, Comparison<object> comparison)
        {
            _regionManager.Regions[regionName].SortComparison = comparison;
        }

        /// <summary>
        /// Any failure (no such region, no such view, an exception from a view model) is logged and
        /// reported through NavigationFailed.
        /// </summary>
        private bool Navigate(string regionName, string target, KeyValuePair<string, object>[] parameters, bool addToJournal)
        {
            var navigationParameters = new NavigationParameters();
            var parametersByKey = new Dictionary<string, object>();
            foreach (var parameter in parameters)
            {
                navigationParameters.Add(parameter.Key, parameter.Value);
                parametersByKey[parameter.Key] = parameter.Value;
            }

            Navigating?.Invoke(this, new NavigationEventArgs(regionName, target, parametersByKey));
            try
            {
                var region = _regionManager.Regions[regionName];
                var navigationContext = new NavigationContext(navigationParameters);
                foreach (var activeView in region.ActiveViews.ToList())
                {
                    GetNavigationAware(activeView)?.OnNavigatedFrom(navigationContext);
                }

                var view = GetOrCreateView(region, target, navigationContext);
                region.Activate(view);
                if (addToJournal)
                {
                    GetJournal(regionName).Add((target, parameters));
                }

                _navigatedRegionNames.Remove(regionName);
                _navigatedRegionNames.Add(regionName);
                GetNavigationAware(view)?.OnNavigatedTo(navigationContext);
            }
            catch (Exception exception)
            {
                LoggerContext.Current.LogError($"Failed to navigate to {target} in {regionName}.", exception);
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(regionName, target));
                return false;
            }

            Navigated?.Invoke(this, new NavigationEventArgs(regionName, target, parametersByKey));
            return true;
        }

        /// <summary>
        /// Reuses the region's view of that name unless its view model declines to be the target;
        /// a declined view is replaced by a new one.
        /// </summary>
        private object GetOrCreateView(IRegion region, string viewName, NavigationContext navigationContext)
        {
            var view = region.GetView(viewName);
            if (view != null && (GetNavigationAware(view)?.IsNavigationTarget(navigationContext) ?? true))
            {
                return view;
            }

            if (view != null)
            {
                region.Remove(view);
            }

            var viewType = _registrations.TryGetValue(viewName, out var registration)
                ? registration.ViewType
                : _viewViewModelTypeResolver.GetViewType(viewName);
            view = _resolver(viewType);
            var viewModelType = _viewViewModelTypeResolver.GetViewModelType(viewType);
            if (view is IView viewWithDataContext && viewModelType != null)
            {
                viewWithDataContext.DataContext = _resolver(viewModelType);
            }

            region.Add(view, viewName);
            _viewNames.Add(view, viewName);
            return view;
        }

        private static INavigationAware GetNavigationAware(object view)
        {
            return (view as IView)?.DataContext as INavigationAware;
        }

        private List<(string ViewName, KeyValuePair<string, object>[] Parameters)> GetJournal(string regionName)
        {
            if (!_journals.TryGetValue(regionName, out var journal))
            {
                journal = new List<(string, KeyValuePair<string, object>[])>();
                _journals.Add(regionName, journal);
            }

            return journal;
        }
    }
}

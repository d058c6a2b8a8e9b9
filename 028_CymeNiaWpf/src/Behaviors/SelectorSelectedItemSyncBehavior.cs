/*
 * Keeps a Selector's selected item and the active view of a named navigation region in step, in
 * both directions. Selecting an item navigates the region to the view name that ViewNameSelector
 * derives from it, reusing parameters remembered from the last navigation. A navigation into the
 * region from elsewhere selects the matching item and stores its parameters. Two flags break the
 * feedback loop between the two directions, and when navigation fails for the currently selected
 * view, the previously selected item is put back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using CymeNia.Wpf.Infrastructure;
using CymeNia.Wpf.Prism;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class SelectorSelectedItemSyncBehavior : Behavior<Selector>
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.Register(
            nameof(RegionName),
            typeof(string),
            typeof(SelectorSelectedItemSyncBehavior));

        /// <summary>
        /// ViewNameSelector is used directly by every handler, so it must be set before selection
        /// or navigation events arrive.
        /// </summary>
        public static readonly DependencyProperty ViewNameSelectorProperty = DependencyProperty.Register(
            nameof(ViewNameSelector),
            typeof(IViewNameSelector),
            typeof(SelectorSelectedItemSyncBehavior));

        /// <summary>
        /// True for the length of the selection handler, so a Navigated event raised during its
        /// Navigate call is ignored.
        /// </summary>
        private bool _isUpdatingActiveViewsOnSelectorSelectionChanged;
        /// <summary>
        /// True while the failure handler restores the previous item, so the restore does not start
        /// another navigation.
        /// </summary>
        private bool _isReturningSelectedItemOnSelector;

        /// <summary>
        /// Item replaced by the last handled selection change, and the one restored when navigation
        /// fails.
        /// </summary>
        private object _lastActiveItem;
        /// <summary>
        /// Parameters from the last followed navigation, reused on the next selection-driven
        /// navigation and cleared after a failure.
        /// </summary>
        private IDictionary<string, object> _parameters;

        public string RegionName
        {
            get { return (string)GetValue(RegionNameProperty); }
            set { SetValue(RegionNameProperty, value); }
        }

        public IViewNameSelector ViewNameSelector
        {
            get { return (IViewNameSelector)GetValue(ViewNameSelectorProperty); }
            set { SetValue(ViewNameSelectorProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.SelectionChanged += AssociatedObjectOnSelectionChanged;
            NavigationServiceContext.Current.Navigated += NavigationServiceOnNavigated;
            NavigationServiceContext.Current.NavigationFailed += NavigationServiceOnNavigationFailed;
            base.OnAttached();
        }
      
        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= AssociatedObjectOnSelectionChanged;
            NavigationServiceContext.Current.Navigated -= NavigationServiceOnNavigated;
            NavigationServiceContext.Current.NavigationFailed -= NavigationServiceOnNavigationFailed;
            base.OnDetaching();
        }

        private void AssociatedObjectOnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_isReturningSelectedItemOnSelector)
            {
                return;
            }

            _isUpdatingActiveViewsOnSelectorSelectionChanged = true;

            // On the first selection RemovedItems is empty, so this becomes null.
            _lastActiveItem = e.RemovedItems.Cast<object>().FirstOrDefault();

            var currentActiveItem = e.AddedItems.Cast<object>().FirstOrDefault();
            if (currentActiveItem != null)
            {
                string currentActiveViewName = ViewNameSelector.GetViewNameFrom(currentActiveItem);
                string runningActiveViewName = NavigationServiceContext.Current.GetActiveViewNameBy(RegionName);

                // Skips navigating when the region already shows the view for this item.
                if (currentActiveViewName != runningActiveViewName)
                {
                    if (_parameters == null)
                    {
                        NavigationServiceContext.Current.Navigate(
                            RegionName,
                            currentActiveViewName);
                    }
                    else
                    {
                        // ToArray on the dictionary yields its key-value pairs as the navigation
                        // parameters.
                        NavigationServiceContext.Current.Navigate(
                            RegionName,
                            currentActiveViewName,
                            _parameters.ToArray());
                    }
                }
            }

            _isUpdatingActiveViewsOnSelectorSelectionChanged = false;
        }

        private void NavigationServiceOnNavigated(object sender, NavigationEventArgs e)
        {
            // Ignores navigations this behavior started itself and those for other regions.
            if (_isUpdatingActiveViewsOnSelectorSelectionChanged
                || e.RegionName != RegionName)
            {
                return;
            }

            // With nothing selected, the matching item is always selected; otherwise only when the
            // selected item maps to a different view.
            bool shouldSelectNewActiveItem = (AssociatedObject.SelectedItem != null)
                ? ViewNameSelector.GetViewNameFrom(AssociatedObject.SelectedItem) != e.ViewName
                : true;

            if (shouldSelectNewActiveItem)
            {
                // Candidates come from ItemsSource, so items must be supplied that way.
                IEnumerable<object> selections = AssociatedObject.ItemsSource.Cast<object>();

                // Stored first, so any navigation caused by the selection change below carries
                // these same parameters.
                _parameters = e.Parameters;
                // If no item maps to the view, the selection becomes null.
                AssociatedObject.SelectedItem = selections.FirstOrDefault(item => ViewNameSelector.GetViewNameFrom(item) == e.ViewName);
            }
        }

        private void NavigationServiceOnNavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Restores only when the failed view is the one the selector currently shows.
            bool needLastOneAsActive = (AssociatedObject.SelectedItem != null)
                ? ViewNameSelector.GetViewNameFrom(AssociatedObject.SelectedItem) == e.ViewName
                : false;

            if (needLastOneAsActive)
            {
                // Makes the selection handler return early, so _lastActiveItem is kept and no
                // navigation runs.
                _isReturningSelectedItemOnSelector = true;
                // The next selection-driven navigation then runs without parameters.
                _parameters = null;
                AssociatedObject.SelectedItem = _lastActiveItem;
                _isReturningSelectedItemOnSelector = false;
            }
        }
    }
}

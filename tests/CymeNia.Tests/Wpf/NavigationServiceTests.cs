/*
 * Drives NavigationService against regions held by RegionManagerStandIn, with views and view
 * models resolved from this assembly's nested types and built by a factory that records each
 * instance. Every Navigating, Navigated and NavigationFailed event is written to _events as text.
 * This lets the tests check the order of events and the region, view and parameter keys each one
 * carried. The nested view models log their navigation calls and answer IsNavigationTarget from a
 * settable flag, which lets the tests control whether a view is reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeNia.Wpf;
using CymeNia.Wpf.Infrastructure;
using CymeNia.Wpf.Prism;
using Prism.Regions;
using Xunit;

namespace CymeNia.Tests.Wpf
{
    public class NavigationServiceTests
    {
        private const string MainRegion = "MainRegion";

        private readonly RegionManagerStandIn _regionManager = new RegionManagerStandIn(MainRegion, "SideRegion");
        private readonly List<object> _created = new List<object>();
        private readonly List<string> _events = new List<string>();
        private readonly NavigationService _navigationService;

        public NavigationServiceTests()
        {
            // As the program joins it: the container creates views and view models by type.
            _navigationService = new NavigationService(
                _regionManager,
                new ViewViewModelTypeResolver(typeof(NavigationServiceTests).Assembly),
                type =>
                {
                    var instance = Activator.CreateInstance(type);
                    // Recording each created object lets ReusesViewUnlessItsViewModelDeclines
                    // count how many views and view models were built.
                    _created.Add(instance);
                    return instance;
                });
            _navigationService.Navigating += (sender, e) => _events.Add($"Navigating {e.RegionName} {e.ViewName}");
            // Joining the parameter keys shows which parameters arrived; a navigation without any
            // leaves a trailing space.
            _navigationService.Navigated += (sender, e) => _events.Add($"Navigated {e.RegionName} {e.ViewName} {string.Join(",", e.Parameters.Keys)}");
            _navigationService.NavigationFailed += (sender, e) => _events.Add($"Failed {e.RegionName} {e.ViewName}");
        }

        private IRegion Main => _regionManager.Regions[MainRegion];

        /// <summary>
        /// Expects the region to have exactly one active view whose DataContext the service has set
        /// to the matching view model.
        /// </summary>
        private T ActiveViewModel<T>() => (T)((IView)Main.ActiveViews.Single()).DataContext;

        [Fact]
        public void NavigatesToViewWithItsViewModelAndHandsOnParameters()
        {
            Assert.True(_navigationService.Navigate(MainRegion, nameof(NavHomeView)));
            var home = ActiveViewModel<NavHomeViewModel>();
            var parameter = new NavDetailsParameter();

            Assert.True(_navigationService.Navigate(MainRegion, nameof(NavDetailsView), parameter));

            var details = ActiveViewModel<NavDetailsViewModel>();
            // The details view model should receive the very same parameter instance, fetched by
            // its type.
            Assert.Same(parameter, details.Calls.Single(call => call.Name == "To").Context.Parameters.Get<NavDetailsParameter>());
            // Leaving the home page calls its view model's OnNavigatedFrom after the earlier
            // OnNavigatedTo.
            Assert.Equal(new[] { "To", "From" }, home.Calls.Select(call => call.Name));
            Assert.Equal(nameof(NavDetailsView), _navigationService.GetActiveViewNameBy(MainRegion));
            Assert.Null(_navigationService.GetActiveViewNameBy("SideRegion"));
            // A parameter is listed in the Navigated event by its type name, NavDetailsParameter.
            Assert.Equal(
                new[]
                {
                    "Navigating MainRegion NavHomeView", "Navigated MainRegion NavHomeView ",
                    "Navigating MainRegion NavDetailsView", "Navigated MainRegion NavDetailsView NavDetailsParameter",
                },
                _events);
        }

        [Fact]
        public void ReusesViewUnlessItsViewModelDeclines()
        {
            _navigationService.Navigate(MainRegion, nameof(NavDetailsView));
            var firstView = Main.ActiveViews.Single();
            _navigationService.Navigate(MainRegion, nameof(NavHomeView));
            _navigationService.Navigate(MainRegion, nameof(NavDetailsView));
            // NavDetailsViewModel answers IsNavigationTarget with true by default, so the existing
            // view is activated again instead of a new one.
            Assert.Same(firstView, Main.ActiveViews.Single());

            ((NavDetailsViewModel)((IView)firstView).DataContext).IsTarget = false;
            _navigationService.Navigate(MainRegion, nameof(NavHomeView));
            _navigationService.Navigate(MainRegion, nameof(NavDetailsView));

            Assert.NotSame(firstView, Main.ActiveViews.Single());
            Assert.False(Main.Views.Contains(firstView));
            Assert.Equal(2, Main.Views.Count());
            // Six instances: the details view and view model, the home pair, then a fresh details
            // pair once the first declined; the home pair is reused on its second visit.
            Assert.Equal(6, _created.Count);
        }

        [Fact]
        public void GoesBackThroughTheRegionJournal()
        {
            var parameter = new NavDetailsParameter();
            _navigationService.Navigate(MainRegion, nameof(NavHomeView));
            _navigationService.Navigate(MainRegion, nameof(NavDetailsView), parameter);
            _navigationService.Navigate(MainRegion, nameof(NavHomeView));
            // PreviewViewName gives the page GoBack would return to, here the details page behind
            // the current home page.
            Assert.Equal(nameof(NavDetailsView), _navigationService.PreviewViewName(MainRegion));

            Assert.True(_navigationService.GoBack());

            Assert.Equal(nameof(NavDetailsView), _navigationService.GetActiveViewNameBy(MainRegion));
            // Going back replays the journal entry, so the details view model is navigated to
            // again with the original parameter instance.
            Assert.Same(parameter, ActiveViewModel<NavDetailsViewModel>().Calls.Last().Context.Parameters.Get<NavDetailsParameter>());
            Assert.Equal(nameof(NavHomeView), _navigationService.PreviewViewName(MainRegion));

            _navigationService.RemoveLastPageFromHistory(MainRegion);
            // Removing the only page behind the current one leaves nothing to go back to.
            Assert.Null(_navigationService.PreviewViewName(MainRegion));
            Assert.False(_navigationService.GoBack());

            _navigationService.Navigate(MainRegion, nameof(NavHomeView));
            _navigationService.ClearNavigationHistory();
            Assert.False(_navigationService.GoBack());
            Assert.Equal(nameof(NavHomeView), _navigationService.GetActiveViewNameBy(MainRegion));
        }

        [Fact]
        public void GoesBackInTheLastRegionWithAPageToGoBackTo()
        {
            _navigationService.Navigate(MainRegion, nameof(NavHomeView));
            _navigationService.Navigate(MainRegion, nameof(NavDetailsView));
            // The details page shows a page in a region of its own.
            _navigationService.Navigate("SideRegion", nameof(NavHomeView));

            // SideRegion holds a single page and cannot go back, so GoBack acts on MainRegion,
            // taking it from details to home while SideRegion keeps its page.
            Assert.True(_navigationService.GoBack());

            Assert.Equal(nameof(NavHomeView), _navigationService.GetActiveViewNameBy(MainRegion));
            Assert.Equal(nameof(NavHomeView), _navigationService.GetActiveViewNameBy("SideRegion"));
        }

        [Fact]
        public void NavigatesByTargetToItsRegisteredRegion()
        {
            _navigationService.RegisterViewWithRegion("SideRegion", typeof(NavHomeView));
            _navigationService.RegisterViewWithRegion("SideRegion", typeof(NavDetailsView));
            // The comparison swaps x and y, sorting views by type name in descending ordinal
            // order: 'H' follows 'D', so NavHomeView is placed before NavDetailsView.
            _navigationService.DefineRegionSortComparison("SideRegion", (x, y) => string.CompareOrdinal(y.GetType().Name, x.GetType().Name));

            // Without a region name, the service looks up the region the view type was registered
            // with, here SideRegion.
            Assert.True(_navigationService.Navigate(nameof(NavDetailsView)));
            Assert.True(_navigationService.Navigate(nameof(NavHomeView)));

            Assert.Equal(nameof(NavHomeView), _navigationService.GetActiveViewNameBy("SideRegion"));
            Assert.Equal(new[] { "NavHomeView", "NavDetailsView" }, _regionManager.Regions["SideRegion"].Views.Select(view => view.GetType().Name));
        }

        [Fact]
        public void ReportsFailuresWithoutChangingTheRegion()
        {
            _navigationService.Navigate(MainRegion, nameof(NavHomeView));
            _events.Clear();

            Assert.False(_navigationService.Navigate("NoRegion", nameof(NavDetailsView)));
            Assert.False(_navigationService.Navigate(MainRegion, "NoSuchView"));
            // NavDetailsView is registered with no region in this test, so the region-less
            // overload fails and its events print no region name.
            Assert.False(_navigationService.Navigate(nameof(NavDetailsView)));

            // Each failure raises Navigating then NavigationFailed, and never Navigated.
            Assert.Equal(
                new[]
                {
                    "Navigating NoRegion NavDetailsView", "Failed NoRegion NavDetailsView",
                    "Navigating MainRegion NoSuchView", "Failed MainRegion NoSuchView",
                    "Navigating  NavDetailsView", "Failed  NavDetailsView",
                },
                _events);
            Assert.Equal(nameof(NavHomeView), _navigationService.GetActiveViewNameBy(MainRegion));
        }

        public class NavHomeView : IView
        {
            public object DataContext { get; set; }
        }

        public class NavDetailsView : IView
        {
            public object DataContext { get; set; }
        }

        /// <summary>
        /// Logs each navigation callback with its context in call order; IsTarget decides whether
        /// an existing view holding this view model is reused.
        /// </summary>
        public class NavHomeViewModel : INavigationAware
        {
            public List<(string Name, NavigationContext Context)> Calls { get; } = new List<(string, NavigationContext)>();

            public bool IsTarget { get; set; } = true;

            public void OnNavigatedTo(NavigationContext navigationContext) => Calls.Add(("To", navigationContext));

            public bool IsNavigationTarget(NavigationContext navigationContext) => IsTarget;

            public void OnNavigatedFrom(NavigationContext navigationContext) => Calls.Add(("From", navigationContext));
        }

        /// <summary>
        /// Inherits the logging and the reuse flag so the tests can tell the two pages apart by
        /// view model type.
        /// </summary>
        public class NavDetailsViewModel : NavHomeViewModel
        {
        }

        public class NavDetailsParameter : NavigationParameter
        {
        }
    }
}

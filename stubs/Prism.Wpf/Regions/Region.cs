// Small stand-in for the Prism.Wpf package, written from its callers in this repo.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Regions
{
    /// <summary>
    /// A region with one active view at a time. showActiveView is told each view that becomes
    /// active (null when the active view is removed); RegionManager passes one that sets the
    /// Content of the region's ContentControl.
    /// </summary>
    public class Region : IRegion
    {
        private readonly List<KeyValuePair<string, object>> _views = new List<KeyValuePair<string, object>>();
        private readonly Action<object> _showActiveView;
        private object _activeView;

        public Region(string name, Action<object> showActiveView = null)
        {
            Name = name;
            _showActiveView = showActiveView;
            Views = new ViewsCollection(GetSortedViews);
            ActiveViews = new ViewsCollection(() => _activeView == null ? new object[0] : new[] { _activeView });
        }

        public string Name { get; }

        public IViewsCollection Views { get; }

        public IViewsCollection ActiveViews { get; }

        public Comparison<object> SortComparison { get; set; }

        /// <summary>
        /// Adds the view under viewName (which may be null); the first view added to a region with
        /// no active view becomes active.
        /// </summary>
        public void Add(object view, string viewName)
        {
            if (viewName != null && GetView(viewName) != null)
            {
                throw new InvalidOperationException($"The region {Name} already holds a view named {viewName}.");
            }

            _views.Add(new KeyValuePair<string, object>(viewName, view));
            if (_activeView == null)
            {
                Activate(view);
            }
        }

        public void Remove(object view)
        {
            _views.RemoveAll(entry => entry.Value == view);
            if (_activeView == view)
            {
                _activeView = null;
                _showActiveView?.Invoke(null);
            }
        }

        public object GetView(string viewName)
        {
            return _views.FirstOrDefault(entry => entry.Key == viewName).Value;
        }

        public void Activate(object view)
        {
            if (_views.All(entry => entry.Value != view))
            {
                throw new ArgumentException($"The view is not in the region {Name}.", nameof(view));
            }

            _activeView = view;
            _showActiveView?.Invoke(view);
        }

        private IEnumerable<object> GetSortedViews()
        {
            var views = _views.Select(entry => entry.Value);
            return SortComparison == null ? views.ToList() : views.OrderBy(view => view, Comparer<object>.Create(SortComparison)).ToList();
        }
    }
}

// Small stand-in for the Prism.Wpf package, written from its callers in this repo.
using System;

namespace Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }

        /// <summary>
        /// The views added to the region, in SortComparison order (insertion order when it is null).
        /// </summary>
        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        Comparison<object> SortComparison { get; set; }

        void Add(object view, string viewName);

        void Remove(object view);

        /// <summary>
        /// The view added under this name, or null.
        /// </summary>
        object GetView(string viewName);

        void Activate(object view);
    }
}

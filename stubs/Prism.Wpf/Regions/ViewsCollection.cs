// Small stand-in for the Prism.Wpf package, written from its callers in this repo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Regions
{
    /// <summary>
    /// Unlike Prism's collection, this raises no CollectionChanged. Each call reruns the delegate.
    /// </summary>
    internal sealed class ViewsCollection : IViewsCollection
    {
        private readonly Func<IEnumerable<object>> _views;

        public ViewsCollection(Func<IEnumerable<object>> views)
        {
            _views = views;
        }

        public bool Contains(object value)
        {
            return _views().Contains(value);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return _views().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

// Small stand-in for the Prism.Wpf package, written from its callers in this repo.
using System.Collections.Generic;

namespace Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>
    {
        bool Contains(object value);
    }
}

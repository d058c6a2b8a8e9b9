using System.Collections;
using System.Collections.Generic;
using Prism.Regions;

namespace CymeNia.Tests.Wpf
{
    /// <summary>
    /// Stands in for Prism's RegionManager, whose region creation from XAML needs WPF: holds
    /// regions by name as a window's region manager does once its regions are created.
    /// </summary>
    internal sealed class RegionManagerStandIn : IRegionManager, IRegionCollection
    {
        private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

        public RegionManagerStandIn(params string[] regionNames)
        {
            foreach (var regionName in regionNames)
            {
                Add(new Region(regionName));
            }
        }

        public IRegionCollection Regions => this;

        public IRegion this[string regionName] => _regions[regionName];

        public void Add(IRegion region) => _regions.Add(region.Name, region);

        public bool Remove(string regionName) => _regions.Remove(regionName);

        public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

        public IEnumerator<IRegion> GetEnumerator() => _regions.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

// Small stand-in for the Prism.Wpf package, written from its callers in this repo.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Regions
{
    internal sealed class RegionCollection : IRegionCollection
    {
        private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

        public IRegion this[string regionName]
        {
            get
            {
                if (!_regions.TryGetValue(regionName, out var region))
                {
                    throw new KeyNotFoundException($"The region manager does not contain the {regionName} region.");
                }

                return region;
            }
        }

        /// <summary>
        /// A region whose Name is null makes ContainsKey throw ArgumentNullException here. Prism
        /// checks this first and throws InvalidOperationException.
        /// </summary>
        public void Add(IRegion region)
        {
            if (_regions.ContainsKey(region.Name))
            {
                throw new ArgumentException($"The region manager already contains the {region.Name} region.", nameof(region));
            }

            _regions.Add(region.Name, region);
        }

        public bool Remove(string regionName)
        {
            return _regions.Remove(regionName);
        }

        public bool ContainsRegionWithName(string regionName)
        {
            return _regions.ContainsKey(regionName);
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            return _regions.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

// Small stand-in for the Prism.Wpf package, written from its callers in this repo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Prism.Regions
{
    /// <summary>
    /// Holds regions by name. The attached RegionName on a ContentControl creates a region in the
    /// region manager attached (RegionManager.RegionManager) to the control or its nearest ancestor:
    /// when the name is set, when the control is loaded, or at the latest on UpdateRegions().
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        private static readonly List<ContentControl> PendingRegionHosts = new List<ContentControl>();

        public IRegionCollection Regions { get; } = new RegionCollection();

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            target.SetValue(RegionManagerProperty, value);
        }

        /// <summary>
        /// Creates the regions still waiting for a region manager, for each host that now finds one.
        /// </summary>
        public static void UpdateRegions()
        {
            foreach (var host in PendingRegionHosts.ToList())
            {
                TryCreateRegion(host);
            }
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a ContentControl can host a region here, and any other element throws at once.
            // Prism itself also takes ItemsControl and Selector hosts through its region adapters.
            if (!(d is ContentControl host))
            {
                throw new NotSupportedException($"RegionName is only supported on a ContentControl, not on {d.GetType().Name}.");
            }

            if (PendingRegionHosts.Contains(host))
            {
                return;
            }

            PendingRegionHosts.Add(host);
            host.Loaded += OnRegionHostLoaded;
            TryCreateRegion(host);
        }

        private static void OnRegionHostLoaded(object sender, RoutedEventArgs e)
        {
            TryCreateRegion((ContentControl)sender);
        }

        private static void TryCreateRegion(ContentControl host)
        {
            var regionManager = FindRegionManager(host);
            if (regionManager == null)
            {
                return;
            }

            PendingRegionHosts.Remove(host);
            host.Loaded -= OnRegionHostLoaded;
            regionManager.Regions.Add(new Region(GetRegionName(host), view => host.Content = view));
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (var current = element; current != null; current = GetParent(current))
            {
                var regionManager = GetRegionManager(current);
                if (regionManager != null)
                {
                    return regionManager;
                }
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            var parent = LogicalTreeHelper.GetParent(element);
            if (parent == null && (element is Visual || element is Visual3D))
            {
                parent = VisualTreeHelper.GetParent(element);
            }

            return parent;
        }
    }
}

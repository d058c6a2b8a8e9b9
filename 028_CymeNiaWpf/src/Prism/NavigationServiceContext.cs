/*
 * Static holder for a navigation service that code sets and reads through Current.
 */
using CymeNia.Wpf.Infrastructure;

namespace CymeNia.Wpf.Prism
{
    public static class NavigationServiceContext
    {
        public static INavigationService Current { get; set; }
    }
}

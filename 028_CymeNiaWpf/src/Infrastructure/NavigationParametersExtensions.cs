/*
 * Looks a parameter up by the short name of T, so T must match the stored object's type name.
 */
using Prism.Regions;

namespace CymeNia.Wpf.Infrastructure
{
    public static class NavigationParametersExtensions
    {
        public static T Get<T>(this NavigationParameters navigationParameters)
        {
            return (T)navigationParameters[typeof(T).Name];
        }
    }
}

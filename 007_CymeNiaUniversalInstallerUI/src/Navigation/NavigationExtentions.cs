/*
 * Sends one navigation parameter keyed by its runtime type's short name and reads it back under
 * T's name, so T must match that exact type.
 */
using System.Collections.Generic;
using Prism.Regions;

using CymeNia.Wpf.Infrastructure;

namespace CymeNia.UniversalInstaller.UI.Navigation
{
    public static class NavigationExtentions
    {
        public static void Navigate(this INavigationService navigationService, string region, string target, object parameter)
        {
            // A null parameter throws here, because GetType needs an instance.
            navigationService.Navigate(region, target, new KeyValuePair<string, object>(parameter.GetType().Name, parameter));
        }

        public static T GetParameter<T>(this NavigationContext navigationContext)
        {
			return (T)navigationContext.Parameters[typeof(T).Name];
        }
    }
}

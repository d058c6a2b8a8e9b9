/*
 * Turns any parameter object into a key/value pair keyed by its runtime type's short name, which
 * is the key NavigationParametersExtensions.Get reads back.
 */
using System.Collections.Generic;

namespace CymeNia.Wpf.Infrastructure
{
    public abstract class NavigationParameter
    {
        public static implicit operator KeyValuePair<string, object>(NavigationParameter navigationParameter)
        {
            var type = navigationParameter.GetType();
            return new KeyValuePair<string, object>(type.Name, navigationParameter);
        }
    }
}

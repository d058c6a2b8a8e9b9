using System;
using System.Linq;
using System.Reflection;
using CymeNia.Common.Annotations;

namespace CymeNia.Wpf.Infrastructure
{
    /// <summary>
    /// Finds view types by view name (the type's short name) and a view's view-model type by the
    /// convention XxxView → XxxViewModel, among the types of the assemblies it is given.
    /// </summary>
    [UsedImplicitly]
    public class ViewViewModelTypeResolver
    {
        private const string ViewModelSuffix = "Model";

        private readonly Type[] _types;

        public ViewViewModelTypeResolver(params Assembly[] assemblies)
        {
            _types = assemblies.SelectMany(assembly => assembly.GetTypes()).ToArray();
        }

        /// <summary>
        /// Throws ArgumentException when no type has the view name.
        /// </summary>
        public Type GetViewType(string viewName)
        {
            return FindType(viewName) ?? throw new ArgumentException($"No view type is named {viewName}.", nameof(viewName));
        }

        /// <summary>
        /// Null when the view has no view model type.
        /// </summary>
        public Type GetViewModelType(Type viewType)
        {
            return FindType(viewType.Name + ViewModelSuffix);
        }

        private Type FindType(string name)
        {
            return _types.FirstOrDefault(type => type.Name == name && !type.IsAbstract);
        }
    }
}

/*
 * Holds a process-wide replaceable environment info service; while unset, or after null is
 * assigned, Current returns a shared default built on a new RegistryEditor.
 */
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Common.SystemUtilities
{
    public static class EnvironmentInfoServiceContext
    {
        private static readonly IEnvironmentInfoService DefaultEnvironmentInfoService = new EnvironmentInfoService(new RegistryEditor());

        private static IEnvironmentInfoService _current;

        public static IEnvironmentInfoService Current
        {
            get => _current ?? (_current = DefaultEnvironmentInfoService);
            set => _current = value;
        }
    }
}

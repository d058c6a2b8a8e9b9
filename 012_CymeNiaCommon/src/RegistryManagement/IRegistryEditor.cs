/*
 * Declares registry access by key path within a chosen hive: reading, writing and deleting values;
 * creating, checking and deleting keys; and listing value and subkey names. Each member takes the
 * hive and the view flag last, and the hive defaults to the local machine.
 */
using System.Collections.Generic;

namespace CymeNia.Common.RegistryManagement
{
    /// <summary>
    /// The trailing flag of each member selects the 64-bit registry view; without it the process's
    /// own view is used.
    /// </summary>
    public interface IRegistryEditor
    {
        /// <summary>
        /// T is the type the caller wants the stored value in; RegistryEditor converts to it when
        /// the stored type differs.
        /// </summary>
        T GetRegistryValue<T>(string key, string valueName, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false);

        void SetRegistryValue(string key, string valueName, object value, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false);

        void DeleteRegistryValue(string key, string valueName, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false);

        bool CheckRegistryKeyExists(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false);

        void CreateRegistryKey(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false);

        void DeleteRegistryKey(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false);

        IEnumerable<string> GetValueNames(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false);

        IReadOnlyCollection<string> GetSubkeysNames(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false);
    }
}

/*
 * Implements registry access on RegistryKey. Each call opens a base key for the hive and view,
 * opens or creates the subkey path, acts on it and disposes the handles before returning. Reads
 * and deletes tolerate a missing key, while writes create the missing path.
 */
using System;
using System.Collections.Generic;
using CymeNia.Common.Annotations;
using Microsoft.Win32;
using Win32RegistryHive = Microsoft.Win32.RegistryHive;

namespace CymeNia.Common.RegistryManagement
{
    [UsedImplicitly]
    public class RegistryEditor : IRegistryEditor
    {
        #region Methods

        /// <summary>
        /// Returns default(T) when the key or the value is missing.
        /// </summary>
        public T GetRegistryValue<T>(string key, string valueName, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false)
        {
            using (var registryKey = OpenKey(key, registryHive, is64Bit, false))
            {
                var value = registryKey?.GetValue(valueName);
                if (value == null)
                {
                    return default(T);
                }

                if (value is T typedValue)
                {
                    return typedValue;
                }

                // Any other type is converted, with Nullable unwrapped first: a REG_DWORD holding
                // 5, read as long, gives 5L, and read as double? it gives 5.0. Convert.ChangeType
                // throws when no conversion exists.
                return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
        }

        public void SetRegistryValue(string key, string valueName, object value, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false)
        {
            // CreateSubKey opens the key writable and creates it, along with any missing parents,
            // when it is absent, so a value can be set under a new path.
            using (var baseKey = OpenBaseKey(registryHive, is64Bit))
            using (var registryKey = baseKey.CreateSubKey(key))
            {
                registryKey.SetValue(valueName, value);
            }
        }

        public void DeleteRegistryValue(string key, string valueName, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false)
        {
            using (var registryKey = OpenKey(key, registryHive, is64Bit, true))
            {
                // With throwOnMissingValue set to false, a missing value does nothing, just as a
                // missing key does through the null check.
                registryKey?.DeleteValue(valueName, false);
            }
        }

        public bool CheckRegistryKeyExists(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false)
        {
            using (var registryKey = OpenKey(key, registryHive, is64Bit, false))
            {
                return registryKey != null;
            }
        }

        public void CreateRegistryKey(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false)
        {
            using (var baseKey = OpenBaseKey(registryHive, is64Bit))
            {
                baseKey.CreateSubKey(key)?.Dispose();
            }
        }

        public void DeleteRegistryKey(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false)
        {
            using (var baseKey = OpenBaseKey(registryHive, is64Bit))
            {
                // Removes the key and all its subkeys; false keeps a missing key from throwing.
                baseKey.DeleteSubKeyTree(key, false);
            }
        }

        public IEnumerable<string> GetValueNames(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false)
        {
            using (var registryKey = OpenKey(key, registryHive, is64Bit, false))
            {
                return registryKey?.GetValueNames() ?? new string[0];
            }
        }

        public IReadOnlyCollection<string> GetSubkeysNames(string key, RegistryHive registryHive = RegistryHive.LocalMachine, bool is64Bit = false)
        {
            using (var registryKey = OpenKey(key, registryHive, is64Bit, false))
            {
                return registryKey?.GetSubKeyNames() ?? new string[0];
            }
        }

        /// <summary>
        /// The base key is closed on return, but the opened subkey holds its own handle, which the
        /// caller must dispose; the result is null when the key is missing.
        /// </summary>
        private static RegistryKey OpenKey(string key, RegistryHive registryHive, bool is64Bit, bool writable)
        {
            using (var baseKey = OpenBaseKey(registryHive, is64Bit))
            {
                return baseKey.OpenSubKey(key, writable);
            }
        }

        private static RegistryKey OpenBaseKey(RegistryHive registryHive, bool is64Bit)
        {
            // Every value other than LocalMachine, Default included, opens the current user's
            // hive.
            var win32RegistryHive = registryHive == RegistryHive.LocalMachine ? Win32RegistryHive.LocalMachine : Win32RegistryHive.CurrentUser;

            // RegistryView.Default means a 32-bit process on 64-bit Windows reads the redirected
            // 32-bit part of the hive unless the flag is set.
            return RegistryKey.OpenBaseKey(win32RegistryHive, is64Bit ? RegistryView.Registry64 : RegistryView.Default);
        }

        #endregion
    }
}

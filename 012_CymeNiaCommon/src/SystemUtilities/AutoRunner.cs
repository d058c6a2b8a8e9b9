/*
 * Turns start-at-logon on or off by writing or deleting a value named after the application under
 * the current user's Run key. The value's data is the running executable's quoted path. Caught
 * failures are logged and reported as false.
 */
using System;
using System.Diagnostics;
using CymeNia.Common.Annotations;
using CymeNia.Common.Configuration;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Common.SystemUtilities
{
    [UsedImplicitly]
    public class AutoRunner : IAutoRunner
    {
        private const string AutoRunRegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        private readonly ICommonConfigManager _commonConfigManager;
        private readonly IRegistryEditor _registryEditor;

        public AutoRunner(ICommonConfigManager commonConfigManager, IRegistryEditor registryEditor)
        {
            _commonConfigManager = commonConfigManager;
            _registryEditor = registryEditor;
        }

        public bool ConfigureAutoRun(bool isAutoRun)
        {
            var applicationName = _commonConfigManager.ApplicationName;
            try
            {
                // The existing value is read only to decide whether disabling has anything to
                // delete.
                var executableFilePath = _registryEditor.GetRegistryValue<string>(AutoRunRegistryPath, applicationName, RegistryHive.CurrentUser, false);

                if (isAutoRun)
                {
                    // The quotes keep a path containing spaces as one command.
                    var newExecutableFilePath = "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"";

                    // Overwrites any existing value, so enabling also refreshes the path if the
                    // executable has moved.
                    _registryEditor.SetRegistryValue(AutoRunRegistryPath, applicationName, newExecutableFilePath, RegistryHive.CurrentUser, false);
                }
                else if (executableFilePath != null)
                {
                    // Disabling when no value exists deletes nothing and still returns true.
                    _registryEditor.DeleteRegistryValue(AutoRunRegistryPath, applicationName, RegistryHive.CurrentUser, false);
                }

                return true;
            }
            catch (Exception ex) when (ex.IsCatchableExceptionType())
            {
                LoggerContext.Current.LogError("Failed to configure autorun.", ex);
                return false;
            }
        }
    }
}

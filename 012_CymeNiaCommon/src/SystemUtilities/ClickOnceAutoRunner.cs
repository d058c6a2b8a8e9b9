/*
 * Turns start-at-logon on or off through the current user's Run key, pointing the value at an
 * .appref-ms file in the programs directory instead of at the executable. Unlike AutoRunner, it
 * returns false when the Run key is missing and never replaces a value that already exists.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.Configuration;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Common.SystemUtilities
{
    [UsedImplicitly]
    public class ClickOnceAutoRunner : IAutoRunner
    {
        private const string AutoRunRegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private const string AutoRunFileExtension = ".appref-ms";

        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly IRegistryEditor _registryEditor;
        /// <summary>
        /// Both names are read once at construction, so later configuration changes are not seen.
        /// </summary>
        private readonly string _applicationName;
        private readonly string _publisherName;

        public ClickOnceAutoRunner(ICommonConfigManager commonConfigManager, IEnvironmentInfoService environmentInfoService, IRegistryEditor registryEditor)
        {
            _environmentInfoService = environmentInfoService;
            _registryEditor = registryEditor;
            _applicationName = commonConfigManager.ApplicationName;
            _publisherName = commonConfigManager.PublisherName;
        }

        public bool ConfigureAutoRun(bool isAutoRun)
        {
            try
            {
                if (!_registryEditor.CheckRegistryKeyExists(AutoRunRegistryPath, RegistryHive.CurrentUser, false))
                {
                    // The key is not created here, so a missing key is reported as false without
                    // an exception.
                    return false;
                }

                if (isAutoRun && _registryEditor.GetRegistryValue<string>(AutoRunRegistryPath, _applicationName, RegistryHive.CurrentUser, false) == null)
                {
                    // For ProgramsDirectory X, publisher P and application A, the value becomes
                    // X\P\A.appref-ms.
                    var registryValue = _environmentInfoService.ProgramsDirectory + @"\" + _publisherName + @"\" + _applicationName + AutoRunFileExtension;
                    _registryEditor.SetRegistryValue(AutoRunRegistryPath, _applicationName, registryValue, RegistryHive.CurrentUser, false);
                }
                else if (!isAutoRun && _registryEditor.GetRegistryValue<string>(AutoRunRegistryPath, _applicationName, RegistryHive.CurrentUser, false) != null)
                {
                    _registryEditor.DeleteRegistryValue(AutoRunRegistryPath, _applicationName, RegistryHive.CurrentUser, false);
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

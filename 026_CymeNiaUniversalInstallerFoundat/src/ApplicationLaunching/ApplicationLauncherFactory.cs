/*
 * Builds the launcher for each supported application. Connector gets a ConnectorManagerLauncher,
 * and the three other applications share ApplicationLauncher. Each launcher receives a lambda that
 * reads the install folder from the registry and appends that application's executable path.
 * Because of this, the registry is only consulted when LaunchApplication runs, not when Create is
 * called, so a folder written after Create is still picked up.
 */
using System;
using System.IO;
using CymeNia.Common.Annotations;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationLaunching
{
    [UsedImplicitly]
    public class ApplicationLauncherFactory : IApplicationLauncherFactory
    {
        private const string ConciergeLinkRegistryKeyName = @"SOFTWARE\CymeNia\ConciergeLink";
        private const string TimeTrackerRegistryKeyName = @"SOFTWARE\CymeNia\TimeTracker";
        private const string KeyLinkRegistryKeyName = @"SOFTWARE\CymeNia\KeyLink";
        private const string PathRegistryValueName = "Path";

        private const string ConciergeLinkAppPath = "ConciergeLink.exe";
        private const string TimeTrackerAppPath = "CymeNia.TT.exe";
        private const string KeyLinkAppPath = "CymeNia.KL.exe";

        private const string ConnectorRegistryKeyName = @"SOFTWARE\CymeNia\CymeNia Connector";
        private const string ConnectorAppPath = @"Manager\CymeNia.BLC.Manager.exe";

        private readonly ILauncher _launcher;
        private readonly IRegistryEditor _registryEditor;
        private readonly IFileManager _fileManager;

        public ApplicationLauncherFactory(ILauncher launcher, IRegistryEditor registryEditor, IFileManager fileManager)
        {
            _launcher = launcher;
            _registryEditor = registryEditor;
            _fileManager = fileManager;
        }

        public IApplicationLauncher Create(SupportedApplication supportedApplication)
        {
            switch (supportedApplication)
            {
                case SupportedApplication.Connector:
                    // The lambda captures supportedApplication, so every call to the resolver
                    // repeats the registry lookup for that same application.
                    return new ConnectorManagerLauncher(() => GetApplicationPath(supportedApplication), _launcher, _fileManager);
                case SupportedApplication.ConciergeLink:
                case SupportedApplication.TimeTracker:
                case SupportedApplication.KeyLink:
                    return new ApplicationLauncher(() => GetApplicationPath(supportedApplication), _launcher, _fileManager);
                default:
                    throw new ArgumentOutOfRangeException(nameof(supportedApplication), supportedApplication, null);
            }
        }

        /// <summary>
        /// Joins the registry value "Path" under the application's key with a fixed relative
        /// executable path. For example, a Connector folder value of C:\Apps\Connector gives
        /// C:\Apps\Connector\Manager\CymeNia.BLC.Manager.exe.
        /// </summary>
        private string GetApplicationPath(SupportedApplication supportedApplication)
        {
            switch (supportedApplication)
            {
                case SupportedApplication.Connector:
                    // Path.Combine throws ArgumentNullException when the registry read yields
                    // null. That exception surfaces from LaunchApplication, before the
                    // file-existence check.
                    return Path.Combine(_registryEditor.GetRegistryValue<string>(ConnectorRegistryKeyName, PathRegistryValueName, RegistryHive.LocalMachine, false), ConnectorAppPath);
                case SupportedApplication.ConciergeLink:
                    // ConciergeLink and TimeTracker first try the LocalMachine hive and, only if
                    // that read yields null, fall back to the Default hive.
                    return Path.Combine(_registryEditor.GetRegistryValue<string>(ConciergeLinkRegistryKeyName, PathRegistryValueName, RegistryHive.LocalMachine, false) ?? _registryEditor.GetRegistryValue<string>(ConciergeLinkRegistryKeyName, PathRegistryValueName, RegistryHive.Default, false), ConciergeLinkAppPath);
                case SupportedApplication.TimeTracker:
                    return Path.Combine(_registryEditor.GetRegistryValue<string>(TimeTrackerRegistryKeyName, PathRegistryValueName, RegistryHive.LocalMachine, false) ?? _registryEditor.GetRegistryValue<string>(TimeTrackerRegistryKeyName, PathRegistryValueName, RegistryHive.Default, false), TimeTrackerAppPath);
                case SupportedApplication.KeyLink:
                    // KeyLink reads only the LocalMachine hive, with no fallback, just like
                    // Connector.
                    return Path.Combine(_registryEditor.GetRegistryValue<string>(KeyLinkRegistryKeyName, PathRegistryValueName, RegistryHive.LocalMachine, false), KeyLinkAppPath);
                default:
                    throw new ArgumentOutOfRangeException(nameof(supportedApplication), supportedApplication, null);
            }
        }
    }
}

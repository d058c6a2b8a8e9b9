/*
 * Decides whether a supported application is installed, and at which version, by reading a version
 * string and an install path from its registry key and then confirming that every expected
 * executable exists under that path. The abstract base holds the shared registry and file check,
 * and each subclass supplies its key, its executable names and the hives to search. If the version
 * parses but the directory or any executable is missing, the key is deleted and the application is
 * reported as not installed. Three subclasses try LocalMachine first and fall back to CurrentUser,
 * while the Connector checker reads only LocalMachine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation.Checkers
{
    public abstract class ApplicationInstalledChecker : IApplicationInstalledChecker
    {
        /// <summary>
        /// These are the value names read under the application's key: one holds the install
        /// folder, and the other holds a version string that must parse as System.Version.
        /// </summary>
        private const string PathRegistryValueName = "Path";
        private const string VersionRegistryValueName = "Version";
        private readonly IFileManager _fileManager;
        private readonly IRegistryEditor _registryEditor;

        /// <summary>
        /// Every name in this set must match at least one file under the registered path, or the
        /// install counts as broken.
        /// </summary>
        protected abstract IReadOnlyCollection<string> ExecutableNames { get; }

        public abstract SupportedApplication Application { get; }

        protected ApplicationInstalledChecker(IFileManager fileManager, IRegistryEditor registryEditor)
        {
            _fileManager = fileManager;
            _registryEditor = registryEditor;
        }

        public abstract OperationResult<Version> TryGetInstalledVersion();

        protected OperationResult<Version> TryGetVersionFromRegistry(RegistryHive registryHive, string registryKey)
        {
            Version extractedVersion;
            // If Version.TryParse rejects the version string, for example "beta", the result is
            // not installed and the registry is left untouched; a string such as "2.5.1" parses
            // and the check goes on.
            if (!Version.TryParse(_registryEditor.GetRegistryValue<string>(registryKey, VersionRegistryValueName, registryHive), out extractedVersion))
            {
                // Application is not installed.
                return OperationResult<Version>.CreateUnsuccessful();
            }

            var path = _registryEditor.GetRegistryValue<string>(registryKey, PathRegistryValueName, registryHive);
            // The directory test runs first, so GetFiles is never asked to search a missing
            // folder, and All stops at the first executable that has no match.
            if (!_fileManager.DirectoryExists(path) || !ExecutableNames.All(exeName => CheckIfExecutableExists(path, exeName)))
            {
                // Deleting the key removes the stale entry, so later calls on this hive stop at
                // the version parse without repeating the file search.
                _registryEditor.DeleteRegistryKey(registryKey, registryHive);
                return OperationResult<Version>.CreateUnsuccessful();
            }

            // This point is reached only when the version parsed, the directory exists and each
            // executable was found.
            return extractedVersion;
        }

        private bool CheckIfExecutableExists(string path, string exeName)
        {
            // One match is enough, and any count beyond that is ignored.
            var matchingFiles = _fileManager.GetFiles(path, exeName, true);
            return matchingFiles.Count > 0;
        }
    }

    public class ConciergeLinkInstalledChecker : ApplicationInstalledChecker
    {
        private const string ConciergeLinkRegistryKeyName = @"SOFTWARE\CymeNia\ConciergeLink";

        /// <summary>
        /// Both names must be found under the registered path.
        /// </summary>
        protected override IReadOnlyCollection<string> ExecutableNames => new[] { "ConciergeLink.exe", "CymeNia.CL.SyncService.exe" };

        public override SupportedApplication Application => SupportedApplication.ConciergeLink;

        public ConciergeLinkInstalledChecker(IFileManager fileManager, IRegistryEditor registryEditor)
            : base(fileManager, registryEditor) { }

        /// <summary>
        /// The machine-wide hive is checked first. Only if that fails, including when the check
        /// just deleted a stale key there, is the per-user hive tried, and its result is returned
        /// as is, whether it succeeded or not.
        /// </summary>
        public override OperationResult<Version> TryGetInstalledVersion()
        {
            var localMachineResult = TryGetVersionFromRegistry(RegistryHive.LocalMachine, ConciergeLinkRegistryKeyName);
            if (localMachineResult.IsSuccessful)
            {
                return localMachineResult;
            }

            var currentUserResult = TryGetVersionFromRegistry(RegistryHive.CurrentUser, ConciergeLinkRegistryKeyName);

            return currentUserResult;
        }
    }

    public class ConnectorInstalledChecker : ApplicationInstalledChecker
    {
        private const string ConnectorRegistryKeyName = @"SOFTWARE\CymeNia\CymeNia Connector";

        protected override IReadOnlyCollection<string> ExecutableNames => new[] { "CymeNia.BLC.Manager.exe", "CymeNia.BLC.exe" };

        public override SupportedApplication Application => SupportedApplication.Connector;

        public ConnectorInstalledChecker(IFileManager fileManager, IRegistryEditor registryEditor)
            : base(fileManager, registryEditor) { }

        public override OperationResult<Version> TryGetInstalledVersion()
        {
            // Connector is looked up only under LocalMachine, and a per-user key is never
            // consulted.
            return TryGetVersionFromRegistry(RegistryHive.LocalMachine, ConnectorRegistryKeyName);
        }
    }

    public class KeyLinkInstalledChecker : ApplicationInstalledChecker
    {
        private const string KeyLinkRegistryKeyName = @"SOFTWARE\CymeNia\KeyLink";

        protected override IReadOnlyCollection<string> ExecutableNames => new[] { "CymeNia.KL.exe" };

        public override SupportedApplication Application => SupportedApplication.KeyLink;

        public KeyLinkInstalledChecker(IFileManager fileManager, IRegistryEditor registryEditor)
            : base(fileManager, registryEditor) { }

        public override OperationResult<Version> TryGetInstalledVersion()
        {
            // This uses the same LocalMachine-then-CurrentUser fallback as the Concierge Link
            // checker.
            var localMachineResult = TryGetVersionFromRegistry(RegistryHive.LocalMachine, KeyLinkRegistryKeyName);
            if (localMachineResult.IsSuccessful)
            {
                return localMachineResult;
            }

            var currentUserResult = TryGetVersionFromRegistry(RegistryHive.CurrentUser, KeyLinkRegistryKeyName);

            return currentUserResult;
        }
    }

    public class TimeTrackerInstalledChecker : ApplicationInstalledChecker
    {
        private const string TimeTrackerRegistryKeyName = @"SOFTWARE\CymeNia\TimeTracker";

        protected override IReadOnlyCollection<string> ExecutableNames => new[] { "CymeNia.TT.exe" };

        public override SupportedApplication Application => SupportedApplication.TimeTracker;

        public TimeTrackerInstalledChecker(IFileManager fileManager, IRegistryEditor registryEditor)
            : base(fileManager, registryEditor) { }

        public override OperationResult<Version> TryGetInstalledVersion()
        {
            // This uses the same LocalMachine-then-CurrentUser fallback as the Concierge Link
            // checker.
            var localMachineResult = TryGetVersionFromRegistry(RegistryHive.LocalMachine, TimeTrackerRegistryKeyName);
            if (localMachineResult.IsSuccessful)
            {
                return localMachineResult;
            }

            var currentUserResult = TryGetVersionFromRegistry(RegistryHive.CurrentUser, TimeTrackerRegistryKeyName);

            return currentUserResult;
        }
    }
}

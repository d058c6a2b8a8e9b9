/*
 * Test doubles shared by the foundation tests: a configuration whose limits and flags each test
 * sets, Windows folders moved under a temporary root, a launcher that records starts instead of
 * running anything, and an event log exporter that returns a fixed in-memory stream. Members the
 * tests don't set keep their defaults: null for the get-only ones, zero or false for the settable
 * ones, apart from the two initialized below.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CymeNia.Common;
using CymeNia.Common.EventLogManagement;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.SystemUtilities.FileExecution;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.Tests.Foundation
{
    /// <summary>
    /// The foundation settings as each test sets them; the program reads its settings through
    /// UniversalInstallerFoundationConfiguration.
    /// </summary>
    internal sealed class FoundationConfiguration : IUniversalInstallerFoundationConfiguration
    {
        /// <summary>
        /// Only the settable members are meant to be assigned in object initializers; the get-only
        /// ones can never be given a value.
        /// </summary>
        public bool ShouldCheckForAppUpdate { get; set; }
        public bool IsAnalyticsEnabled { get; set; } = true;
        public bool IsConfigUpgradeRequired => false;
        public string SupportPhoneNumber { get; }
        public string SupportPhoneNumberInternational { get; }
        public string SupportPhoneNumberExtension { get; }
        public Uri TermsUri { get; }
        public Uri PrivacyUri { get; }
        public Uri CymeNiaSiteUri { get; }
        public string CymeNiaSiteName { get; }
        public DateTime SupportWorkTimeStart { get; }
        public DateTime SupportWorkTimeEnd { get; }
        public string BlcWindowsServiceName { get; }
        public IReadOnlyCollection<SupportedApplication> SupportedApplications { get; }
        public Uri ConciergeLinkLearnMoreUri { get; }
        public Uri ConnectorLearnMoreUri { get; }
        public Uri TimeTrackerLearnMoreUri { get; }
        /// <summary>
        /// QuietSimple by default; the prerequisites test expects the setup arguments to contain
        /// "/qs" when this default applies and the caller passes false.
        /// </summary>
        public InstallationUiMode DefaultSqlServerExpress2014InstallationUiMode { get; set; } = InstallationUiMode.QuietSimple;
        public long DriversAvailableFreeSpaceLimitBytes { get; set; }
        public long WarningLowDiskSpaceLimitBytes { get; set; }
        public long ConciergeLinkAvailableFreeSpaceLimitBytes { get; set; }
        public long ConnectorAvailableFreeSpaceLimitBytes { get; set; }
        public long TimeTrackerAvailableFreeSpaceLimitBytes { get; set; }
        public long KeyLinkAvailableFreeSpaceLimitBytes { get; set; }

        /// <summary>
        /// Does nothing, in line with IsConfigUpgradeRequired always being false.
        /// </summary>
        public void Upgrade()
        {
        }
    }

    /// <summary>
    /// Windows folders that Mono leaves empty (System, Program Files) or shares with the user, moved
    /// into a temporary folder.
    /// </summary>
    internal sealed class TemporaryWindowsFolders : EnvironmentInfoService, IEnvironmentInfoService
    {
        /// <summary>
        /// Re-listing IEnvironmentInfoService makes the interface map its members to the public
        /// properties declared here where their names and types match, so callers through the
        /// interface get the temporary folders; other members still come from
        /// EnvironmentInfoService.
        /// </summary>
        public TemporaryWindowsFolders(string root) : base(new RegistryEditor())
        {
            // CreateDirectory also returns an existing folder, so building this twice over one
            // root works, and FullName gives an absolute path.
            SystemDirectory = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "System32")).FullName;
            ProgramFilesDirectory = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "Program Files")).FullName;
            ApplicationDataLocalDirectory = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "Local")).FullName;
        }

        public string SystemDirectory { get; }
        public string ProgramFilesDirectory { get; }
        public string ApplicationDataLocalDirectory { get; }
    }

    /// <summary>
    /// Replaces the start of an installed application: each start is recorded.
    /// </summary>
    internal sealed class ApplicationStarts : ILauncher
    {
        /// <summary>
        /// Public so tests can read the starts in order and clear them.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public bool LaunchFile(string path, string arguments, bool runAsAdmin, bool useShellExecute)
        {
            // Keeps only the path and the admin flag, dropping arguments and the shell-execute
            // flag, so tests compare exact strings such as "…\ConciergeLink.exe as admin False".
            Calls.Add($"{path} as admin {runAsAdmin}");
            return true;
        }

        public bool LaunchAsNonAdmin(string path)
        {
            Calls.Add($"{path} as non-admin");
            return true;
        }

        /// <summary>
        /// These members throw NotSupportedException, so a test fails if the code under test takes
        /// one of these paths.
        /// </summary>
        public bool LaunchFile(string path, Action<int> onExited, string arguments, bool runAsAdmin, bool useShellExecute) => throw new NotSupportedException();
        public void LaunchUri(Uri uri) => throw new NotSupportedException();
        public int? ExecuteFile(string path, string args, bool isAsynchronously, bool shouldWaitForExit, bool inheritConsole) => throw new NotSupportedException();
        public FileExecutionResult ExecuteFile(string path, FileExecutionOptions fileExecutionOptions) => throw new NotSupportedException();
        /// <summary>
        /// Every process is reported as not running.
        /// </summary>
        public bool CheckIfLaunched(string processName) => false;
    }

    /// <summary>
    /// Event logs are exported by Windows itself.
    /// </summary>
    internal sealed class ExportedEventLogs : IEventLogManager
    {
        /// <summary>
        /// The stream holds the log name followed by " events" as UTF-8 and ignores the start time;
        /// it is a fresh MemoryStream at position 0 on each call.
        /// </summary>
        public OperationResult<Stream> ExportEventLog(string logName, DateTime startDateTime) =>
            OperationResult.CreateSuccessful<Stream>(new MemoryStream(Encoding.UTF8.GetBytes(logName + " events")));
    }
}

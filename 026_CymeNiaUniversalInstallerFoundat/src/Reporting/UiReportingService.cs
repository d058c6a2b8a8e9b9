/*
 * Builds user reports and crash reports for the installer UI and sends them through the reporting
 * service, attaching logs gathered from several places. Both public send methods call
 * SendRegularReport, which builds the report on a thread-pool thread and then hands it to the
 * reporting service. The report gets three kinds of attachment: standard ones from the attachments
 * service, each installation log found in the local application-data directory as its own zipped
 * attachment, and one zipped archive of SQL Server setup logs staged in a temporary directory. A
 * failure while gathering logs is logged as a warning and that attachment is left out, so the
 * report still goes out with whatever could be collected. Exceptions that IsCatchableExceptionType
 * rejects are rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Logger;
using CymeNia.Common.SystemUtilities;
using CymeNia.Reporting;
using CymeNia.Reporting.Attachments;
using CymeNia.Reporting.Interfaces;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.Foundation.Reporting
{
    [UsedImplicitly]
    public class UiReportingService : IUiReportingService
    {
        /// <summary>
        /// Name given to the zipped attachment that holds the staged SQL Server logs.
        /// </summary>
        private const string SqlServerInstallationLogsName = "SqlServerInstallationLogs";
        /// <summary>
        /// Resolved relative to the Program Files directory from the environment info service.
        /// </summary>
        private const string SqlServer14InstallationLogsPath = @"Microsoft SQL Server\120\Setup Bootstrap\Log";

        private const string SummaryFileSearchPattern = "Summary*.txt";
        private const string UnattendedModeLogsSearchPattern = "sqlsetup*.log";
        private const string UnattendedModeLogsDirectoryName = "UnattendedModeLogs";
        /// <summary>
        /// Every subfolder of the SQL log path must have a name in exactly this pattern. One that
        /// does not makes ParseExact throw, and then CollectLogsInDirectoryForArchiving returns
        /// false and no SQL logs are attached at all.
        /// </summary>
        private const string ParseDirectoriesNamesFormat = "yyyyMMdd_HHmmss";
        /// <summary>
        /// Only the newest setup-run folders up to this count are copied; if fewer exist, all of
        /// them are copied.
        /// </summary>
        private const int ReportedInstallationsCount = 2;

        private readonly IReportingService _reportingService;
        private readonly IReportBuilderFactory _reportBuilderFactory;
        private readonly IReportAttachmentsService _reportAttachmentsService;
        private readonly IReportAttachmentFactory _reportAttachmentFactory;
        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly IFileManager _fileManager;

        public UiReportingService(
            IReportingService reportingService,
            IReportBuilderFactory reportBuilderFactory,
            IReportAttachmentsService reportAttachmentsService,
            IReportAttachmentFactory reportAttachmentFactory,
            IEnvironmentInfoService environmentInfoService,
            IFileManager fileManager
        )
        {
            _reportingService = reportingService;
            _reportBuilderFactory = reportBuilderFactory;
            _reportAttachmentsService = reportAttachmentsService;
            _reportAttachmentFactory = reportAttachmentFactory;
            _environmentInfoService = environmentInfoService;
            _fileManager = fileManager;
        }

        public async Task InitializeAsync()
        {
            await _reportingService.InitializeAsync();
        }

        public async Task<bool> SendReportAsync(string name, string email, string phone, string building, string message)
        {
            return await SendRegularReport(name, email, phone, building, message, ReportType.Report);
        }

        public async Task<bool> SendCrashReportAsync(string name, string email, string phone, string building, string message)
        {
            return await SendRegularReport(name, email, phone, building, message, ReportType.Crash);
        }

        private async Task<bool> SendRegularReport(
            string name,
            string email,
            string phone,
            string building,
            string message,
            ReportType reportType
        )
        {
            // BuildReportAsync does blocking work such as file copies, stream reads and a
            // synchronous .Result, so it runs on a thread-pool thread rather than on the caller's
            // context.
            var report = await Task.Run(async () => await BuildReportAsync(name, email, phone, building, message, reportType));
            // The send outcome from the reporting service is returned unchanged; a build failure
            // would surface as an exception here instead.
            return await _reportingService.SendReportAsync(report);
        }

        /// <summary>
        /// Attachments are added in a fixed order: standard ones, then installation logs, then the
        /// SQL archive. Any of the log groups may contribute nothing.
        /// </summary>
        private async Task<Report> BuildReportAsync(string name, string email, string phone, string building, string message, ReportType reportType)
        {
            var reportAttachments = new List<ReportAttachment>();

            var regularAttachments = await GetRegularAttachmentsAsync();
            reportAttachments.AddRange(regularAttachments);

            var installationLogsAttachments = GetInstallationLogFilesAsAttachments();
            reportAttachments.AddRange(installationLogsAttachments);

            var sqlLogAttachment = GetSqlInstallationLogFilesAsAttachment();
            // An unsuccessful SQL result is skipped silently because the cause was already logged
            // further down.
            if(sqlLogAttachment.IsSuccessful)
            {
                reportAttachments.Add(sqlLogAttachment.Result);
            }

            return _reportBuilderFactory.Create()
                .WithName(name)
                .WithEmail(email)
                .WithPhone(phone)
                .WithBuilding(building)
                .WithMessage(message)
                .WithReportType(reportType)
                .WithAttachments(reportAttachments)
                .Build();
        }

        /// <summary>
        /// Asks the attachments service for three kinds of attachment: the application event log,
        /// the current app log and additional info.
        /// </summary>
        private async Task<IReadOnlyCollection<ReportAttachment>> GetRegularAttachmentsAsync()
        {
            return await _reportAttachmentsService.GetReportAttachmentsAsync(
                new List<AttachmentType> {
                    AttachmentType.ApplicationEventLog,
                    AttachmentType.CurrentAppLog,
                    AttachmentType.AdditionalInfo
                });
        }

        /// <summary>
        /// One attachment per installation log file that exists and loads. Because the list is
        /// declared outside the try, a failure partway through still returns the files attached
        /// before it. An empty list is a valid result.
        /// </summary>
        private IEnumerable<ReportAttachment> GetInstallationLogFilesAsAttachments()
        {
            var logFileAttachments = new List<ReportAttachment>();

            try
            {
                foreach(var logFileName in ApplicationInstallationLogNames.InstallationLogFileNames)
                {
                    var logFilePath = Path.Combine(_environmentInfoService.ApplicationDataLocalDirectory, logFileName);
                    // A missing log is skipped without a warning; only read or zip failures are
                    // logged.
                    if(_fileManager.FileExists(logFilePath))
                    {
                        var logAttachment = GetInstallationLogFileAsAttachment(logFilePath, logFileName);
                        if(logAttachment.IsSuccessful)
                        {
                            logFileAttachments.Add(logAttachment.Result);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                if(!ex.IsCatchableExceptionType()) throw;
                LoggerContext.Current.LogWarning("Failed to export installation log files.", ex);
            }

            return logFileAttachments;
        }

        /// <summary>
        /// Returns an unsuccessful result instead of throwing for catchable errors, so one
        /// unreadable log does not stop the loop in the caller.
        /// </summary>
        private OperationResult<ReportAttachment> GetInstallationLogFileAsAttachment(string filePath, string fileName)
        {
            try
            {
                //// Make a copy of the stream, as by the time the needed data is loaded it might already be closed.
                var memoryStream = new MemoryStream();
                using(var readStream = _fileManager.OpenRead(filePath))
                {
                    readStream.CopyTo(memoryStream);
                }
                // CopyTo leaves the position at the end, so it is reset to zero; otherwise the zip
                // factory would read no bytes.
                memoryStream.Position = 0;

                return
                    _reportAttachmentFactory.CreateZippedAttachmentFromFile(memoryStream, fileName);
            }
            catch(Exception ex)
            {
                if(!ex.IsCatchableExceptionType())
                {
                    throw;
                }
                LoggerContext.Current.LogWarning($"Failed to export log from {filePath}.", ex);
                return OperationResult<ReportAttachment>.CreateUnsuccessful();
            }
        }

        /// <summary>
        /// Stages the logs in a fresh temporary directory, zips that directory, and always tries to
        /// delete it afterwards. The result is unsuccessful when staging fails or an error is
        /// caught.
        /// </summary>
        private OperationResult<ReportAttachment> GetSqlInstallationLogFilesAsAttachment()
        {
            // Starts empty so the finally block can tell whether a directory was ever created
            // before it tries to delete anything.
            var temporaryDirectory = string.Empty;

            try
            {
                temporaryDirectory = GetTemporaryDirectory();
                if (CollectLogsInDirectoryForArchiving(temporaryDirectory))
                {
                    return
                        _reportAttachmentFactory.CreateZippedAttachmentFromDirectory(temporaryDirectory,
                                SqlServerInstallationLogsName)
                            .Result;
                }

                return OperationResult<ReportAttachment>.CreateUnsuccessful();
            }
            catch(Exception ex)
            {
                if(!ex.IsCatchableExceptionType())
                {
                    throw;
                }
                LoggerContext.Current.LogWarning("Failed to export SQL Server installation log files.", ex);
                return OperationResult<ReportAttachment>.CreateUnsuccessful();
            }
            finally
            {
                // Runs after the zip attachment has been built, so the attachment must already
                // hold the file contents by then. Catchable errors during deletion are swallowed,
                // so cleanup cannot replace the result or the original exception.
                try
                {
                    if(!string.IsNullOrEmpty(temporaryDirectory) && _fileManager.DirectoryExists(temporaryDirectory))
                    {
                        _fileManager.DeleteDirectory(temporaryDirectory, true);
                    }
                }
                catch(Exception ex)
                {
                    if(!ex.IsCatchableExceptionType()) throw;
                }
            }
        }

        /// <summary>
        /// Copies three groups into the staging directory: the Summary*.txt files at the log root,
        /// every file of the newest setup-run folders, and sqlsetup*.log files from the temp folder
        /// into an UnattendedModeLogs subfolder. Copies overwrite existing files. Returns true only
        /// if every step finishes; any caught error returns false, and the caller then discards
        /// everything staged so far.
        /// </summary>
        private bool CollectLogsInDirectoryForArchiving(string directoryPath)
        {
            try
            {
                var sqlServerLogsPath = Path.Combine(
                    _environmentInfoService.ProgramFilesDirectory,
                    SqlServer14InstallationLogsPath);

                var summaryFilesPaths = _fileManager.GetFiles(sqlServerLogsPath, SummaryFileSearchPattern, false);
                foreach(var summaryFilePath in summaryFilesPaths)
                {
                    _fileManager.CopyFile(summaryFilePath, Path.Combine(directoryPath, Path.GetFileName(summaryFilePath)), true);
                }

                // Folder names are parsed as timestamps and sorted newest first. For example, with
                // three run folders, only the two most recent are kept. The query is lazy, so a
                // ParseExact failure is thrown by the foreach below.
                var latestInstallationsDirectoriesPaths =
                    _fileManager.GetDirectories(sqlServerLogsPath)
                        .OrderByDescending(s => DateTime.ParseExact(Path.GetFileName(s), ParseDirectoriesNamesFormat, null))
                        .Take(ReportedInstallationsCount);

                foreach(var latestInstallationDirectoryPath in latestInstallationsDirectoriesPaths)
                {
                    // Each kept run folder is recreated under staging with its original name, so
                    // the archive keeps one folder per run.
                    var destinationDirectoryPath = Path.Combine(directoryPath, Path.GetFileName(latestInstallationDirectoryPath));

                    _fileManager.CreateDirectory(destinationDirectoryPath);
                    var installationLogsPaths = _fileManager.GetFiles(latestInstallationDirectoryPath, "*", false);
                    foreach(var installationLogPath in installationLogsPaths)
                    {
                        _fileManager.CopyFile(installationLogPath, Path.Combine(destinationDirectoryPath, Path.GetFileName(installationLogPath)), true);
                    }
                }

                // Collecting SQL Server Unattended Mode log files from temp folder
                var tempFolderPath = Path.GetTempPath();
                var unattendedModeLogsPaths = _fileManager.GetFiles(tempFolderPath, UnattendedModeLogsSearchPattern, false);

                // This subfolder is created even when no unattended logs are found, so it can
                // appear empty in the archive.
                var unattendedModeLogsDestinationPath = Path.Combine(directoryPath, UnattendedModeLogsDirectoryName);
                _fileManager.CreateDirectory(unattendedModeLogsDestinationPath);

                foreach (var unattendedModeLogPath in unattendedModeLogsPaths)
                {
                    _fileManager.CopyFile(unattendedModeLogPath, Path.Combine(unattendedModeLogsDestinationPath, Path.GetFileName(unattendedModeLogPath)), true);
                }

                return true;
            }
            catch(Exception ex)
            {
                if(!ex.IsCatchableExceptionType())
                {
                    throw;
                }
                LoggerContext.Current.LogWarning("Failed collect all SQL Server installation log files in temp folder.", ex);
                return false;
            }
        }

        /// <summary>
        /// A random name under the temp path keeps concurrent or repeated report runs from sharing
        /// a staging folder.
        /// </summary>
        private string GetTemporaryDirectory()
        {
            var tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            _fileManager.CreateDirectory(tempDirectory);
            return tempDirectory;
        }
    }
}

/*
 * Builds report attachments for each requested kind: exported event logs, zipped log directories,
 * and a UTF-8 text file of environment and device details. GetReportAttachmentsAsync walks the
 * requested types in order and awaits each one before starting the next. It drops any kind that
 * yields no attachment. Event log exports run on the thread pool, and the attachment factory zips
 * the exported stream. Log directories are zipped from their *.log files. Missing directories,
 * failed exports and caught exceptions become unsuccessful results, which are turned into null and
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.EventLogManagement;
using CymeNia.Common.Extensions;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Logger;
using CymeNia.Common.SystemUtilities;
using CymeNia.Reporting.Configuration;
using CymeNia.Reporting.DeviceInfoProviders;
using CymeNia.Reporting.Interfaces;
using CymeNia.Reporting.ReportingInfoAppenders;
using CymeNia.Common.Configuration;
using Path = System.IO.Path;

namespace CymeNia.Reporting.Attachments
{
    [UsedImplicitly]
    public class ReportAttachmentsService : IReportAttachmentsService
    {
        private const string AdditionalInfoFileName = "AdditionalInfo.txt";
        private const string ApplicationEventLogFileName = "ApplicationEventLog.evtx";
        private const string SystemEventLogFileName = "SystemEventLog.evtx";
        private const string LogFileSearchPattern = "*.log";
        /// <summary>
        /// Fixed attachment name for connector logs, whereas the application logs archive name
        /// comes from configuration.
        /// </summary>
        private const string ConnectorLogsArchiveFileName = "CymeNiaConnectorLogs";


        /// <summary>
        /// None of these is checked for null in the constructor, so a null dependency only fails
        /// when an attachment type that uses it is requested.
        /// </summary>
        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly IFileManager _fileManager;
        private readonly IReportingInfoAppender _reportingInfoAppender;
        private readonly IEventLogManager _eventLogManager;
        private readonly IReportingConfiguration _reportingConfiguration;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ICommonConfigManager _commonConfigManager;
        private readonly IReportAttachmentFactory _reportAttachmentFactory;

        public ReportAttachmentsService(IEnvironmentInfoService environmentInfoService,
            IFileManager fileManager,
            IReportingInfoAppender reportingInfoAppender,
            IEventLogManager eventLogManager,
            IReportingConfiguration reportingConfiguration,
            IDeviceInfoProvider deviceInfoProvider,
            ICommonConfigManager commonConfigManager,
            IReportAttachmentFactory reportAttachmentFactory)
        {
            _environmentInfoService = environmentInfoService;
            _fileManager = fileManager;
            _reportingInfoAppender = reportingInfoAppender;
            _eventLogManager = eventLogManager;
            _reportingConfiguration = reportingConfiguration;
            _deviceInfoProvider = deviceInfoProvider;
            _commonConfigManager = commonConfigManager;
            _reportAttachmentFactory = reportAttachmentFactory;
        }

        /// <summary>
        /// The result keeps the input order. Duplicate types produce duplicate attachments, and an
        /// empty input gives an empty list. An undefined enum value throws and discards the
        /// attachments collected so far.
        /// </summary>
        public async Task<IReadOnlyCollection<ReportAttachment>> GetReportAttachmentsAsync(
            IReadOnlyCollection<AttachmentType> attachmentTypes)
        {
            var attachments = new List<ReportAttachment>();
            foreach (AttachmentType attachmentType in attachmentTypes)
            {
                // Awaited one at a time, so attachments are never built concurrently.
                ReportAttachment attachment = await GetAttachmentAsync(attachmentType);
                // Null means that kind could not be produced, for example because its directory is
                // missing or the event log export failed.
                if (attachment != null)
                    attachments.Add(attachment);
            }

            return attachments;
        }

        private async Task<ReportAttachment> GetAttachmentAsync(AttachmentType attachmentType)
        {
            switch (attachmentType)
            {
                case AttachmentType.ApplicationEventLog:
                    // Event log export and zipping are synchronous, so they are moved to the
                    // thread pool to keep the caller's context free.
                    return await Task.Run(() =>
                        GetApplicationEventLogAttachment());
                case AttachmentType.SystemEventLog:
                    return await Task.Run(() =>
                        GetSystemEventLogAttachment());
                case AttachmentType.AdditionalInfo:
                    // No catch wraps this path, so an exception from the device provider or the
                    // appender escapes to the caller.
                    return await GetAdditionalInfoAsAttachmentAsync();
                case AttachmentType.ConnectorLogs:
                    OperationResult<ReportAttachment> connectorLogsOperation =
                        await GetConnectorLogsAsAttachmentAsync();
                    // Unwraps the operation result; an unsuccessful result becomes null so the
                    // caller skips it.
                    return connectorLogsOperation.IsSuccessful
                        ? connectorLogsOperation.Result
                        : null;
                case AttachmentType.CurrentAppLog:
                    OperationResult<ReportAttachment> currentAppLog =
                        await GetApplicationLogsAsAttachmentAsync();
                    return currentAppLog.IsSuccessful
                        ? currentAppLog.Result
                        : null;
                default:
                    // Reached for values outside the five named members, such as a cast integer
                    // like (AttachmentType)5.
                    throw new ArgumentOutOfRangeException(nameof(attachmentType), attachmentType, null);
            }
        }
        
        private async Task<OperationResult<ReportAttachment>> GetConnectorLogsAsAttachmentAsync()
        {
            // The connector directory is used exactly as configured and is not combined with the
            // app data directory.
            return await GetReportAttachmentFromDirectoryAsync(_reportingConfiguration.ConnectorLogsDirectory, 
                ConnectorLogsArchiveFileName);
        }

        private async Task<OperationResult<ReportAttachment>> GetApplicationLogsAsAttachmentAsync()
        {
            string archiveName = _reportingConfiguration.ApplicationLogsArchiveName;
            // For example, AppDataDirectory "C:\Data" and ApplicationLogsDirectory "Logs" give
            // "C:\Data\Logs". If the configured directory is rooted, Path.Combine returns it
            // unchanged.
            string appLogsDirectory = Path.Combine(_commonConfigManager.AppDataDirectory,
                _reportingConfiguration.ApplicationLogsDirectory);

            return await GetReportAttachmentFromDirectoryAsync(appLogsDirectory, archiveName);
        }

        /// <summary>
        /// Shared by both log kinds: checks the directory, gathers matching files and asks the
        /// factory for one zipped attachment.
        /// </summary>
        private async Task<OperationResult<ReportAttachment>> GetReportAttachmentFromDirectoryAsync(
            string directoryPath, string attachmentFilename)
        {
            try
            {
                // A missing directory is reported as unsuccessful without any log entry.
                if (!_fileManager.DirectoryExists(directoryPath))
                    return OperationResult<ReportAttachment>.CreateUnsuccessful();

                IReadOnlyCollection<string> directoryFiles =
                    _fileManager.GetFiles(directoryPath, LogFileSearchPattern, false);

                ReportAttachment attachment =
                    await _reportAttachmentFactory.CreateZippedAttachmentFromFilesAsync(directoryFiles,
                        attachmentFilename);

                // Relies on an implicit conversion from ReportAttachment to
                // OperationResult<ReportAttachment>.
                return attachment;
            }
            catch (Exception exc)
            {
                // Exceptions that IsCatchableExceptionType rejects are rethrown with their
                // original stack.
                if (!exc.IsCatchableExceptionType())
                    throw;

                // Any other failure is logged as a warning and reported as unsuccessful, so one
                // bad directory does not stop the remaining attachments.
                LoggerContext.Current.LogWarning($"Failed to export logs from {directoryPath}.", exc);
                return OperationResult<ReportAttachment>.CreateUnsuccessful();
            }
        }

        private async Task<ReportAttachment> GetAdditionalInfoAsAttachmentAsync()
        {
            string additionalInfoContent = await GenerateAdditionalInfoAsync();
            // Encoding.UTF8.GetBytes writes no byte order mark, so the file holds only the text
            // bytes.
            byte[] infoBytes = Encoding.UTF8.GetBytes(additionalInfoContent);
            var infoAttachment = new ReportAttachment(AdditionalInfoFileName, infoBytes);
            return infoAttachment;
        }

        /// <summary>
        /// Each line has the form "Key - value". For example, an en-US UI culture gives "Language -
        /// English (United States) (eng)".
        /// </summary>
        private async Task<string> GenerateAdditionalInfoAsync()
        {
            var additionalInfoBuilder = new StringBuilder();

            additionalInfoBuilder.AppendLine("OS - " + _environmentInfoService.OperatingSystemFullName);
            additionalInfoBuilder.AppendLine($"Application Version - {_environmentInfoService.ApplicationVersion}");
            CultureInfo currentCulture = CultureInfo.CurrentUICulture;
            additionalInfoBuilder.AppendLine("Language - " + currentCulture.EnglishName + " (" +
                                             currentCulture.ThreeLetterISOLanguageName + ")");
            additionalInfoBuilder.AppendLine("MachineName - " + _environmentInfoService.MachineName);

            // The device id and the device name are awaited one after the other, not in parallel.
            string deviceId = await _deviceInfoProvider.GetDeviceIdAsync();
            additionalInfoBuilder.AppendLine("DeviceId - " + deviceId);

            string deviceName = await _deviceInfoProvider.GetDeviceNameAsync();
            additionalInfoBuilder.AppendLine("DeviceName - " + deviceName);

            // The appender writes into the same builder after the built-in lines, so its text ends
            // the file.
            _reportingInfoAppender.AppendInfo(additionalInfoBuilder);

            return additionalInfoBuilder.ToString();
        }

        private ReportAttachment GetApplicationEventLogAttachment()
        {
            return GetSeparateEventLogAttachment(new EventLogInfo("Application", ApplicationEventLogFileName));
        }

        private ReportAttachment GetSystemEventLogAttachment()
        {
            return GetSeparateEventLogAttachment(new EventLogInfo("System", SystemEventLogFileName));
        }

        private ReportAttachment GetSeparateEventLogAttachment(EventLogInfo eventLog)
        {
            // For example, with a 24-hour period and a current time of 15:00, events are exported
            // from 15:00 the previous day onward.
            DateTime eventLogStartTime =
                _environmentInfoService.CurrentDateTime - _reportingConfiguration.EventLogsToIncludeInReportPeriod;
            OperationResult<System.IO.Stream> operationResult =
                _eventLogManager.ExportEventLog(eventLog.EventLogName, eventLogStartTime);

            // A failed export yields null here without logging, and the caller drops it.
            if (!operationResult.IsSuccessful)
                return null;

            // Disposing the stream after the call requires the factory to finish reading it before
            // CreateZippedAttachmentFromFile returns.
            using (System.IO.Stream exportedEventLogSream = operationResult.Result)
            {
                ReportAttachment eventLogZippedFile = _reportAttachmentFactory.CreateZippedAttachmentFromFile(
                    exportedEventLogSream,
                    eventLog.EventLogFileName);

                return eventLogZippedFile;
            }
        }

        /// <summary>
        /// Pairs the event log name passed to the event log manager with the file name used inside
        /// the zipped attachment.
        /// </summary>
        private sealed class EventLogInfo
        {
            public string EventLogName { get; }

            public string EventLogFileName { get; }

            public EventLogInfo(string eventLogName, string eventLogFileName)
            {
                EventLogName = eventLogName;
                EventLogFileName = eventLogFileName;
            }
        }
    }
}

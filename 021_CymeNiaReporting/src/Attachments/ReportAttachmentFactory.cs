/*
 * Builds report attachments as zip archives from a stream, a list of file paths or a directory.
 * The archive bytes come from the injected zip archiver, and each result is named by appending
 * ".zip" to the requested name. For the file list, each file is opened through the file manager,
 * wrapped as an archiving item under its bare file name, and closed after the archive is produced.
 * A file that cannot be opened is logged and left out instead of failing the whole attachment. The
 * directory variant reports failure through an unsuccessful result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.Archiving;
using CymeNia.Common.Extensions;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Logger;
using CymeNia.Reporting.Interfaces;

namespace CymeNia.Reporting.Attachments
{
    /// <summary>
    /// Produces report attachments.
    /// </summary>
    [UsedImplicitly]
    public class ReportAttachmentFactory : IReportAttachmentFactory
    {
        private readonly IZipArchiver _zipArchiver;
        private readonly IFileManager _fileManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportAttachmentFactory"/> class.
        /// </summary>
        /// <param name="zipArchiver">Zip archiver.</param>
        /// <param name="fileManager">File manager.</param>
        public ReportAttachmentFactory(IZipArchiver zipArchiver, IFileManager fileManager)
        {
            _zipArchiver = zipArchiver;
            _fileManager = fileManager;
        }

        #region IReportAttachmentFactory implementation

        /// <inheritdoc />
        public ReportAttachment CreateZippedAttachmentFromFile(Stream file, string attachmentFilename)
        {
            var attachmentData = _zipArchiver.GenerateZipArchive(file, attachmentFilename);
            // The name passed in is used for the archive entry and, with ".zip" appended, for the
            // attachment, so "logs" becomes "logs.zip".
            return new ReportAttachment(attachmentFilename + ".zip", attachmentData);
        }

        /// <inheritdoc />
        public async Task<ReportAttachment> CreateZippedAttachmentFromFilesAsync(IReadOnlyCollection<string> filePaths, string attachmentFilename)
        {
            // Capacity matches the path count, but the list can end up shorter because files that
            // fail to open are skipped.
            var archivingItems = new List<ArchivingItem>(filePaths.Count);
            try
            {
                foreach (var filePath in filePaths)
                {
                    var archivingItemResult = GetArchivingItemFromFile(filePath);
                    if (archivingItemResult.IsSuccessful)
                    {
                        archivingItems.Add(archivingItemResult.Result);
                    }
                }

                // If every file failed to open, the archiver still receives an empty list and an
                // attachment is still returned.
                var attachmentData = await _zipArchiver.GenerateZipArchiveAsync(archivingItems);
                return new ReportAttachment(attachmentFilename + ".zip", attachmentData);
            }
            finally
            {
                // Runs after the archive is generated, and also if archiving throws, so every
                // stream opened so far gets disposed; a failed open adds no item and so has
                // nothing to dispose here.
                foreach (var archivingItem in archivingItems)
                {
                    archivingItem.Stream.Dispose();
                }
            }
        }

        /// <inheritdoc />
        public OperationResult<ReportAttachment> CreateZippedAttachmentFromDirectory(string directoryPath, string attachmentFilename)
        {
            var archiveData = _zipArchiver.GenerateZipArchiveFromDirectory(directoryPath);
            if (archiveData.IsSuccessful)
            {
                // The ReportAttachment converts implicitly to a successful OperationResult.
                return new ReportAttachment(attachmentFilename + ".zip", archiveData.Result);
            }

            return OperationResult<ReportAttachment>.CreateUnsuccessful();
        }

        #endregion

        private OperationResult<ArchivingItem> GetArchivingItemFromFile(string filePath)
        {
            try
            {
                var fileStream = _fileManager.OpenRead(filePath);
                var fileName = Path.GetFileName(filePath);
                // Only the file name becomes the entry name, without its directory, so two paths
                // ending in the same file name give two entries with the same name.
                return new ArchivingItem(fileStream, fileName);
            }
            catch (Exception exception)
            {
                // Exceptions for which IsCatchableExceptionType is false are rethrown with their
                // stack trace kept; the rest become a logged warning and an unsuccessful result.
                if (!exception.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogWarning($"Failed to export file by the path: {filePath}", exception);
                return OperationResult<ArchivingItem>.CreateUnsuccessful();
            }
        }
    }
}

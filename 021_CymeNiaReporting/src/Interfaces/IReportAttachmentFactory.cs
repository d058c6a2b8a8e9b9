/*
 * Builds zipped report attachments from a single stream, a list of file paths, or a whole
 * directory. The directory variant returns an operation result instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Reporting.Attachments;

namespace CymeNia.Reporting.Interfaces
{
    public interface IReportAttachmentFactory
    {
        ReportAttachment CreateZippedAttachmentFromFile(Stream file, string attachmentFilename);

        Task<ReportAttachment> CreateZippedAttachmentFromFilesAsync(IReadOnlyCollection<string> filePaths,
            string attachmentFilename);

        OperationResult<ReportAttachment> CreateZippedAttachmentFromDirectory(string directoryPath,
            string attachmentFilename);
    }
}

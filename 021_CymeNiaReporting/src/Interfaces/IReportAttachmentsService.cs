/*
 * Collects one attachment for each requested attachment type, skipping any type that cannot be
 * produced.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CymeNia.Reporting.Attachments;

namespace CymeNia.Reporting.Interfaces
{
    public interface IReportAttachmentsService
    {
        Task<IReadOnlyCollection<ReportAttachment>> GetReportAttachmentsAsync(
            IReadOnlyCollection<AttachmentType> attachmentTypes);
    }
}

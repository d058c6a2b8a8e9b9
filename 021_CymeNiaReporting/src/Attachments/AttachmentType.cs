/*
 * Names the kinds of attachment that a report can request.
 */
namespace CymeNia.Reporting.Attachments
{
    public enum AttachmentType
    {
        ApplicationEventLog,
        SystemEventLog,
        ConnectorLogs,
        CurrentAppLog,
        AdditionalInfo
    }
}

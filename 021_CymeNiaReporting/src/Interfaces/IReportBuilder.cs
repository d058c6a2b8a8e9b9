/*
 * Fluent builder for a report. Each With method returns a builder, so calls can be chained. Build
 * produces the finished Report from the values given.
 */
using System.Collections.Generic;
using CymeNia.Reporting.Attachments;

namespace CymeNia.Reporting.Interfaces
{
    public interface IReportBuilder
    {
        IReportBuilder WithName(string name);

        IReportBuilder WithPhone(string phone);

        IReportBuilder WithEmail(string email);

        IReportBuilder WithSubject(string subject);

        IReportBuilder WithReportType(ReportType reportType);

        IReportBuilder WithMessage(string message);

        IReportBuilder WithBuilding(string building);

        IReportBuilder WithAttachments(IReadOnlyCollection<ReportAttachment> attachments);

        Report Build();
    }
}

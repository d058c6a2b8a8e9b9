/*
 * Lets an extension write extra lines into the additional info text.
 */
using System.Text;

namespace CymeNia.Reporting.ReportingInfoAppenders
{
    public interface IReportingInfoAppender
    {
        void AppendInfo(StringBuilder stringBuilder);
    }
}

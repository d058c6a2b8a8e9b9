/*
 * Appends its own information to a caller-supplied StringBuilder.
 */
using System.Text;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IReportingInfoAppender
    {
        void AppendInfo(StringBuilder stringBuilder);
    }
}

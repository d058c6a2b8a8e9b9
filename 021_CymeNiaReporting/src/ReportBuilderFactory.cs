/*
 * Hands out a new ReportBuilder on each call, so fields set for one report never carry over into
 * the next.
 */
using CymeNia.Common.Annotations;
using CymeNia.Reporting.Interfaces;

namespace CymeNia.Reporting
{
    /// <summary>
    /// Produces report builders.
    /// </summary>
    [UsedImplicitly]
    public class ReportBuilderFactory : IReportBuilderFactory
    {
        /// <inheritdoc />
        public IReportBuilder Create()
        {
            return new ReportBuilder();
        }
    }
}

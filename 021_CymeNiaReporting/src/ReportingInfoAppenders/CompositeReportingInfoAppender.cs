using System.Text;
using CymeNia.Common.Annotations;

namespace CymeNia.Reporting.ReportingInfoAppenders
{
    /// <summary>
    /// Provides reporting info composition from multiple reporting info appenders.
    /// </summary>
    [UsedImplicitly]
    public class CompositeReportingInfoAppender : IReportingInfoAppender
    {
        /// <summary>
        /// Appenders run in array order, and each one writes into the same builder.
        /// </summary>
        private readonly IReportingInfoAppender[] _reportingInfoAppenders;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeReportingInfoAppender"/> class.
        /// </summary>
        /// <param name="reportingInfoAppenders">Reporting info appenders.</param>
        public CompositeReportingInfoAppender(IReportingInfoAppender[] reportingInfoAppenders)
        {
            _reportingInfoAppenders = reportingInfoAppenders;
        }

        #region IReportingInfoAppender implementation

        /// <inheritdoc />
        public void AppendInfo(StringBuilder stringBuilder)
        {
            // An empty array leaves the builder unchanged; an exception stops the remaining
            // appenders.
            foreach (var reportingInfoAppender in _reportingInfoAppenders)
            {
                reportingInfoAppender.AppendInfo(stringBuilder);
            }
        }

        #endregion
    }
}

using System.Collections.Generic;
using CymeNia.Reporting.Attachments;

namespace CymeNia.Reporting
{
    /// <summary>
    /// Encapsulates report data.
    /// </summary>
    public class Report
    {
        /// <summary>
        /// Gets report subject.
        /// </summary>
        public string Subject { get; }

        /// <summary>
        /// Gets user contact info.
        /// </summary>
        public UserContactInfo UserContactInfo { get; }

        /// <summary>
        /// Gets report message.
        /// </summary>
        public string ReportMessage { get; }

        /// <summary>
        /// Gets report attachments.
        /// </summary>
        public IReadOnlyCollection<ReportAttachment> Attachments { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Report"/> class.
        /// </summary>
        /// <param name="subject">Report subject.</param>
        /// <param name="userContactInfo">User contact info.</param>
        /// <param name="reportMessage">Report message.</param>
        /// <param name="attachments">Report attachments.</param>
        public Report(string subject, UserContactInfo userContactInfo, string reportMessage, IReadOnlyCollection<ReportAttachment> attachments)
        {
            // Values are stored as given with no null checks; the builder supplies empty strings
            // for fields that were never set.
            Subject = subject;
            UserContactInfo = userContactInfo;
            ReportMessage = reportMessage;
            Attachments = attachments;
        }
    }
}

/*
 * Collects report fields through chained setters into mutable state and turns them into a Report
 * when Build is called. Build pairs the name and email as contact info and lays out a message with
 * contact lines, a divider and the free text; attachments pass through as given. Call order
 * matters: the report-type subject reads the building at the moment it is set, and the two subject
 * setters overwrite each other. Build does not reset the instance, so a second Build repeats the
 * earlier values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CymeNia.Common.Annotations;
using CymeNia.Reporting.Attachments;
using CymeNia.Reporting.Interfaces;

namespace CymeNia.Reporting
{
    /// <summary>
    /// Provides functionality for building reports.
    /// </summary>
    [UsedImplicitly]
    public class ReportBuilder : IReportBuilder
    {
        private string _name;
        private string _email;
        private string _phone;
        private string _building;
        private string _message;
        private string _subject;
        private IReadOnlyCollection<ReportAttachment> _attachments;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportBuilder"/> class.
        /// </summary>
        public ReportBuilder()
        {
            // The message field stays null; if WithMessage is never called, the text ends with the
            // divider followed by an empty line, because AppendLine with null writes only the line
            // break.
            _name = _email = _phone = _building = _subject = string.Empty;
            _attachments = new List<ReportAttachment>();
        }

        #region IReportBuilder implementation

        /// <inheritdoc />
        public IReportBuilder WithName(string name)
        {
            _name = name;
            return this;
        }

        /// <inheritdoc />
        public IReportBuilder WithPhone(string phone)
        {
            _phone = phone;
            return this;
        }

        /// <inheritdoc />
        public IReportBuilder WithEmail(string email)
        {
            _email = email;
            return this;
        }

        /// <inheritdoc />
        public IReportBuilder WithSubject(string subject)
        {
            _subject = subject;
            return this;
        }

        /// <inheritdoc />
        public IReportBuilder WithReportType(ReportType reportType)
        {
            var reportTypeName = GetReportTypeName(reportType);
            // Uses the building set so far, so call WithBuilding first. For Crash with building
            // "B1" the subject is "[Crash] [B1]", and with no building it is "[Crash] []". This
            // replaces any earlier WithSubject, and a later WithSubject replaces it.
            _subject = "[" + reportTypeName + "] " + "[" + _building + "]";
            return this;
        }

        /// <inheritdoc />
        public IReportBuilder WithMessage(string message)
        {
            _message = message;
            return this;
        }

        /// <inheritdoc />
        public IReportBuilder WithBuilding(string building)
        {
            _building = building;
            return this;
        }

        /// <inheritdoc />
        public IReportBuilder WithAttachments(IReadOnlyCollection<ReportAttachment> attachments)
        {
            // The given collection is stored and later handed to the Report as is.
            _attachments = attachments;
            return this;
        }

        /// <inheritdoc />
        public Report Build()
        {
            var userContactInfo = GetUserContactInfo();
            var reportMessage = GenerateReportMessage();
            return new Report(_subject, userContactInfo, reportMessage, _attachments);
        }

        #endregion

        /// <summary>
        /// Generates composite report message. Contains proper formatting.
        /// </summary>
        /// <returns>Report message.</returns>
        private string GenerateReportMessage()
        {
            var reportMessageBuilder = new StringBuilder();
            // Name and building lines are always written, even when empty; email and phone lines
            // appear only when non-empty. For name "N", phone "5", no email and building "B", the
            // header is "Name - N", "Phone - 5", "Building - B", then the dashed divider and the
            // message.
            reportMessageBuilder.AppendLine("Name - " + _name);
            if (!string.IsNullOrEmpty(_email))
            {
                reportMessageBuilder.AppendLine("Email - " + _email);
            }

            if (!string.IsNullOrEmpty(_phone))
            {
                reportMessageBuilder.AppendLine("Phone - " + _phone);
            }

            reportMessageBuilder.AppendLine("Building - " + _building);
            reportMessageBuilder.AppendLine("--------------------------------------");
            reportMessageBuilder.AppendLine(_message);
            return reportMessageBuilder.ToString();
        }

        /// <summary>
        /// Gets user contact info, based on setted user data.
        /// </summary>
        /// <returns>User contact info.</returns>
        private UserContactInfo GetUserContactInfo()
        {
            // Only name and email go into the contact info; phone and building reach the report
            // only through the message text.
            return new UserContactInfo(_name, _email);
        }

        private static string GetReportTypeName(ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.Crash:
                    return "Crash";
                case ReportType.Report:
                    return "Report";
                case ReportType.Maintenance:
                    return "Maintenance Report";
                default:
                    // Any ReportType value outside the three handled cases throws, so
                    // WithReportType fails before changing the subject.
                    throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }
    }
}

/*
 * Read-only view of a problem-report form: contact details, building, issue text, a send flag that
 * raises a change event, and validation.
 */
using System;

namespace CymeNia.UniversalInstaller.UI.Interfaces
{
    public interface IReportingViewModel : IActiveAwareViewModel
    {
        bool ShouldReportBeSent { get; }

        string ContactName { get; }

        string ContactPhone { get; }

        string ContactEmail { get; }

        string BuildingName { get; }

        string IssueToReport { get; }

        event EventHandler ShouldReportBeSentChanged;

        bool Validate();
    }
}

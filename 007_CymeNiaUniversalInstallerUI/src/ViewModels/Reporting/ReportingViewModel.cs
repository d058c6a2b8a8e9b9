using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Validation;
using CymeNia.UniversalInstaller.UI.Interfaces;
using Prism.Mvvm;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Reporting
{
    /// <summary>
    /// The problem report's form: the contact fields and the issue; it keeps what was typed while
    /// it is hidden.
    /// </summary>
    [UsedImplicitly]
    public class ReportingViewModel : BindableBase, IReportingViewModel
    {
        private bool _shouldReportBeSent = true;

        public bool ShouldReportBeSent
        {
            get { return _shouldReportBeSent; }
            set
            {
                if (SetProperty(ref _shouldReportBeSent, value))
                {
                    ShouldReportBeSentChanged.RaiseEvent(this);
                }
            }
        }

        public string ContactName { get; set; }

        public string ContactPhone { get; set; }

        public string ContactEmail { get; set; }

        public string BuildingName { get; set; }

        public string IssueToReport { get; set; }

        public event EventHandler ShouldReportBeSentChanged;

        public void InitializeOrRestore()
        {
        }

        public void Suspend()
        {
        }

        /// <summary>
        /// A report needs the contact's name, a valid email and the issue; phone and building are
        /// optional.
        /// </summary>
        public bool Validate()
        {
            return !string.IsNullOrWhiteSpace(ContactName) && EmailValidator.IsValid(ContactEmail) && !string.IsNullOrWhiteSpace(IssueToReport);
        }
    }
}

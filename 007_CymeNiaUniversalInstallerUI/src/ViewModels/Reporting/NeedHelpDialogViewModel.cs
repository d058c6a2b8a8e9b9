/*
 * Drives the Need-help dialog around a reporting form supplied when the dialog is shown. OnShowing
 * starts a dialog tracking session and takes the form, SendReportCommand validates the form and
 * submits it through the UI reporting service, and OnClosed ends the tracking session. IsSending
 * and ShouldShowError are bound flags that follow each send attempt.
 */
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI.Interfaces;
using CymeNia.UniversalInstaller.UI.InteractionTracking;
using CymeNia.Wpf.Dialogs;
using Prism.Commands;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Reporting
{
    /// <summary>
    /// The Need-help dialog: sends the form it is shown with as a problem report, and closes once
    /// the report is sent.
    /// </summary>
    [UsedImplicitly]
    public class NeedHelpDialogViewModel : DialogViewModel
    {
        private readonly IUiReportingService _uiReportingService;
        /// <summary>
        /// Set in OnShowing and ended in OnClosed, so the dialog must be shown before it is closed.
        /// </summary>
        private IDialogTrackingSession _dialogTrackingSession;
        private IReportingViewModel _reporting;
        private bool _isSending;
        private bool _shouldShowError;

        public IReportingViewModel Reporting
        {
            get => _reporting;
            private set => SetProperty(ref _reporting, value);
        }

        public bool IsSending
        {
            get => _isSending;
            private set => SetProperty(ref _isSending, value);
        }

        /// <summary>
        /// Shows FailedToSendReport.
        /// </summary>
        public bool ShouldShowError
        {
            get => _shouldShowError;
            private set => SetProperty(ref _shouldShowError, value);
        }

        public ICommand SendReportCommand { get; }

        public NeedHelpDialogViewModel(IUiReportingService uiReportingService)
        {
            _uiReportingService = uiReportingService;
            SendReportCommand = new DelegateCommand(SendReport);
        }

        /// <summary>
        /// The showing parameter must be the IReportingViewModel of the form.
        /// </summary>
        protected override void OnShowing(object showingParameter)
        {
            _dialogTrackingSession = TrackerContext.Current.TrackDialog(UiDialog.NeedHelp);
            // A parameter of any other type throws InvalidCastException here.
            Reporting = (IReportingViewModel)showingParameter;
        }

        protected override void OnClosed()
        {
            _dialogTrackingSession.OnDialogClosed();
        }

        private async void SendReport()
        {
            // An incomplete form, or a report still being sent, sends nothing.
            if (IsSending || !Reporting.Validate())
            {
                return;
            }

            // Set before the await, so a second command issued while the report is in flight hits
            // the guard above. The error from a previous attempt is hidden for the new one.
            IsSending = true;
            ShouldShowError = false;
            var isSent = await _uiReportingService.SendReportAsync(Reporting.ContactName, Reporting.ContactEmail,
                Reporting.ContactPhone, Reporting.BuildingName, Reporting.IssueToReport);
            IsSending = false;
            // On failure the dialog stays open with the form still filled in, so the user can send
            // again.
            if (!isSent)
            {
                ShouldShowError = true;
                return;
            }

            // Tracked only when the report was sent.
            TrackerContext.Current.TrackAction(UiActionCategory.Reporting, UiAction.SendReport);
            Close();
        }
    }
}

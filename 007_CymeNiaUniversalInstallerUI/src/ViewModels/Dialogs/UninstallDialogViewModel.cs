/*
 * Runs an application uninstall while the dialog is open. OnShowing starts a tracking session and
 * reads the name from the IApplicationController passed as the showing parameter. It sets
 * IsAppDeleting, awaits UninstallAsync, and records an uninstall action only when that succeeds.
 * It then clears IsAppDeleting and sets IsAppDeleted to the outcome. OnClosed ends the tracking
 * session that OnShowing opened.
 */
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI.Interfaces;
using CymeNia.UniversalInstaller.UI.InteractionTracking;
using CymeNia.Wpf.Dialogs;
using Prism.Mvvm;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Dialogs
{
    [UsedImplicitly]
    public class UninstallDialogViewModel : DialogViewModel
    {
        private bool _isAppDeleting;
        public bool IsAppDeleting
        {
            get => _isAppDeleting;
            private set => SetProperty(ref _isAppDeleting, value);
        }

        private bool _isAppDeleted;
        public bool IsAppDeleted
        {
            get => _isAppDeleted;
            private set => SetProperty(ref _isAppDeleted, value);
        }

        public string AppName { get; private set; }

        private IDialogTrackingSession _dialogTrackingSession;

        /// <summary>
        /// base.OnShowing runs only after the uninstall has finished. Because the method is async
        /// void, the caller does not wait for it.
        /// </summary>
        protected override async void OnShowing(object showingParameter)
        {
            _dialogTrackingSession = TrackerContext.Current.TrackDialog(UiDialog.Uninstallation);

            
            var controller = (IApplicationController)showingParameter;
            AppName = controller.Name;
            IsAppDeleting = true;

            bool success = await controller.UninstallAsync();

            if (success)
            {
                TrackerContext.Current.TrackAction(UiActionCategory.Installation, UiAction.UninstallApplication, controller.Name);
            }

            IsAppDeleting = false;
            // A failed uninstall leaves both flags false.
            IsAppDeleted = success;

            base.OnShowing(showingParameter);
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            _dialogTrackingSession.OnDialogClosed();
        }
    }
}

/*
 * Records page visits, dialog displays and categorized actions; TrackDialog returns a disposable
 * session tied to that one dialog.
 */
using CymeNia.UniversalInstaller.UI.InteractionTracking;

namespace CymeNia.UniversalInstaller.UI.Interfaces
{
    public interface IUserInteractionTracker
    {
        void TrackPage(UiPage uiPage);
        IDialogTrackingSession TrackDialog(UiDialog uiDialog);

        void TrackAction(
            UiActionCategory actionCategory,
            UiAction ation,
            string label = null,
            int value = 0);
    }
}

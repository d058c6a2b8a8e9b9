/*
 * Adapts a callback into a dialog tracking session: both Dispose and OnDialogClosed invoke the
 * stored delegate, so calling both on one session runs the callback twice.
 */
using System;
using CymeNia.UniversalInstaller.UI.Interfaces;

namespace CymeNia.UniversalInstaller.UI.InteractionTracking
{
    internal sealed class DelegateDialogTrackingSession : IDialogTrackingSession
    {
        private readonly Action _onPopupClosed;

        public DelegateDialogTrackingSession(Action onPopupClosed)
        {
            _onPopupClosed = onPopupClosed;
        }

        public void Dispose()
        {
            OnDialogClosed();
        }

        public void OnDialogClosed()
        {
            _onPopupClosed();
        }
    }
}

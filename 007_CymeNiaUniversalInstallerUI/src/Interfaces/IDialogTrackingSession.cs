/*
 * Handle for one tracked dialog; being disposable, it fits a using block.
 */
using System;

namespace CymeNia.UniversalInstaller.UI.Interfaces
{
    public interface IDialogTrackingSession : IDisposable
    {
        void OnDialogClosed();
    }
}

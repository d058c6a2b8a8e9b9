/*
 * Wraps three callbacks from the caller so the consent page can report accept, back or close
 * without knowing who opened it, and each method just invokes its delegate.
 */
using System;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Installation
{
    public sealed class ConsentNavigationParameter
    {
        private readonly Action _backAction;
        private readonly Action _onAcceptedAction;
        private readonly Action _closeAction;

        /// <summary>
        /// The arguments are taken in the order accept, back, close, and callers pass them by
        /// position.
        /// </summary>
        public ConsentNavigationParameter(Action onAcceptedAction, Action backAction, Action closeAction)
        {
            _onAcceptedAction = onAcceptedAction;
            _backAction = backAction;
            _closeAction = closeAction;
        }
        
        public void Accept()
        {
            _onAcceptedAction();
        }

        public void Back()
        {
            _backAction();
        }

        public void Close()
        {
            _closeAction();
        }
    }
}

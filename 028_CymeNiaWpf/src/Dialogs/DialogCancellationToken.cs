/*
 * One-shot cancellation signal for dialogs. Callbacks registered before Cancel run once, on the
 * first call to Cancel, and callbacks registered after that run at once. Register returns a
 * disposable whose action removes the callback from the pending list.
 */
using System;
using System.Collections.Generic;
using CymeNia.Common;

namespace CymeNia.Wpf.Dialogs
{
    public sealed class DialogCancellationToken
    {
        private readonly ICollection<Action> _cancelCallbacks;
        private bool _isCancelled;

        public bool IsCancelled => _isCancelled;

        public DialogCancellationToken()
        {
            _cancelCallbacks = new List<Action>();
        }

        public IDisposable Register(Action cancelCallback)
        {
            // Once cancelled, the callback runs right away and is not stored, so the returned
            // disposable has nothing to remove.
            if (_isCancelled)
            {
                cancelCallback();
                return new AnonymousDisposable(() => { });
            }

            _cancelCallbacks.Add(cancelCallback);
            return new AnonymousDisposable(() => _cancelCallbacks.Remove(cancelCallback));
        }

        public void Cancel()
        {
            // Later calls return here, so no callback runs twice.
            if (_isCancelled)
            {
                return;
            }

            _isCancelled = true;
            ExecuteCancelCallbacks();
        }

        private void ExecuteCancelCallbacks()
        {
            // The loop walks a snapshot, so a callback can dispose its own registration without
            // breaking the enumeration.
            foreach (var cancelCallback in new List<Action>(_cancelCallbacks))
            {
                cancelCallback();
            }
        }
    }
}

/*
 * Adapts an action into an IDisposable for use in using blocks.
 */
using System;
using System.Threading;

namespace CymeNia.Common
{
    public sealed class AnonymousDisposable : IDisposable
    {
        private volatile Action _dispose;

        public AnonymousDisposable(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            // Swapping in null lets the action run at most once across repeated or concurrent
            // calls.
            var dispose = Interlocked.Exchange(ref _dispose, null);
            dispose?.Invoke();
        }
    }
}

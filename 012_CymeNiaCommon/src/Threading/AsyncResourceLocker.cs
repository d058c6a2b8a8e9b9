/*
 * A mutual-exclusion lock over a one-slot SemaphoreSlim, handed out as disposables, so disposing
 * the returned object frees the slot. The non-blocking, blocking and awaitable forms all share
 * that slot.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CymeNia.Common.Threading
{
    public class AsyncResourceLocker : IAsyncResourceLocker
    {
        private readonly SemaphoreSlim _semaphoreSlim;

        public AsyncResourceLocker()
        {
            _semaphoreSlim = new SemaphoreSlim(1, 1);
        }

        public IDisposable TryGetAccess(out bool isAccessed)
        {
            // Wait(0) never blocks. The captured flag makes disposal release only when the slot
            // was actually taken.
            bool isAccessedLocal = isAccessed =
                _semaphoreSlim.Wait(0);
            return new AnonymousDisposable(() =>
            {
                if (isAccessedLocal)
                {
                    _semaphoreSlim.Release();
                }
            });
        }

        public async Task<IDisposable> GetAccessAsync(CancellationToken cancellationToken)
        {
            // If cancellation ends the wait, an exception propagates and no releaser is returned.
            await _semaphoreSlim.WaitAsync(cancellationToken).ConfigureAwait(false);
            return new AnonymousDisposable(() => _semaphoreSlim.Release());
        }

        public IDisposable GetAccess(CancellationToken cancellationToken)
        {
            _semaphoreSlim.Wait(cancellationToken);
            return new AnonymousDisposable(() => _semaphoreSlim.Release());
        }
    }
}

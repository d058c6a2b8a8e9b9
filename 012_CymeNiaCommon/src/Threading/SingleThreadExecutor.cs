/*
 * Runs an async action only when no other run is in progress, using a ResourceLocker flag.
 * Overlapping calls return false at once instead of queuing.
 */
using System;
using System.Threading.Tasks;

namespace CymeNia.Common.Threading
{
    public class SingleThreadExecutor : ISingleThreadExecutor
    {
        private readonly IResourceLocker _resourceLocker;

        public bool IsExecuting { get { return _resourceLocker.IsLocked; } }

        public SingleThreadExecutor()
        {
            _resourceLocker = new ResourceLocker();
        }

        public async Task<bool> TryExecuteAsync(Func<Task> asyncAction)
        {
            bool wasExecutionStarted = false;
            try
            {
                wasExecutionStarted = _resourceLocker.TryGetAccess();
                if (!wasExecutionStarted)
                {
                    return false;
                }
                await asyncAction();
            }
            finally
            {
                // Releases only if this call took the flag, so a refused call never frees another
                // run's lock. An exception from the action still releases the flag and then
                // propagates.
                if (wasExecutionStarted)
                {
                    _resourceLocker.ReleaseAccess();
                }
            }
            return true;
        }
    }
}

/*
 * Turns a wait on the event into a Task. A one-shot thread-pool wait with no timeout completes the
 * task when the event is set, or right away if it already is.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CymeNia.Common.Extensions
{
    public static class ManualResetEventSlimExtensions
    {
        public static Task WaitAsync(this ManualResetEventSlim manualResetEvent)
        {
            var tcs = new TaskCompletionSource<object>();

            ThreadPool.RegisterWaitForSingleObject(
                manualResetEvent.WaitHandle,
                (state, isTimedOut) => tcs.SetResult(null),
                null, 
                Timeout.Infinite,
                true);

            return tcs.Task;
        }
    }
}

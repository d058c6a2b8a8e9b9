/*
 * Builds a debounced wrapper: each call restarts a delay, and the wrapped action runs only if no
 * newer call arrived meanwhile.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CymeNia.Common.Threading
{
    public static class ActionExtensions
    {
        public static Action Debounce(this Action action, int throttleIntervalMilliseconds = 750)
        {
            var last = 0;

            return () =>
            {
                // Each call takes a new ticket, and after the delay only the latest ticket
                // invokes. For example, with 750 ms and calls at 0 and 500 ms, only the second
                // fires, at 1250 ms.
                var current = Interlocked.Increment(ref last);

                Task
                    .Delay(throttleIntervalMilliseconds)
                    .ContinueWith(task =>
                    {
                        if (current == last)
                        {
                            action.Invoke();
                        }

                        task.Dispose();
                    },
                    (SynchronizationContext.Current != null)
                        ? TaskScheduler.FromCurrentSynchronizationContext()
                        : TaskScheduler.Current);
            };
        }
    }
}

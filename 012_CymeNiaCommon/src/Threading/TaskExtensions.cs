/*
 * Task helpers for fire-and-forget marking, timeouts, minimum durations and cancellation. Each
 * helper races or joins the task with Task.Delay or a cancellation-driven TaskCompletionSource.
 * None of them stops the original task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.Threading
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Does nothing; the call only makes dropping a task explicit, and any later exception from
        /// that task goes unobserved.
        /// </summary>
        public static void Forget([UsedImplicitly] this Task task)
        { }

        public static async Task<bool> WithTimeout(this Task task, int millisecondsTimeout)
        {
            Task completedTask =
                await Task
                    .WhenAny(task, Task.Delay(millisecondsTimeout));

            // True when the task finished first, whether it succeeded or faulted, and its
            // exception is not rethrown. False after the timeout, with the task still running.
            return completedTask == task;
        }

        public static async Task<bool> WithTimeout(this Task task, TimeSpan timeSpanTimeout)
        {
            Task completedTask =
                await Task
                    .WhenAny(task, Task.Delay(timeSpanTimeout));

            return completedTask == task;
        }

        public static async Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeSpanTimeout, T resultIfTimeoutExpired)
        {
            Task completedTask =
                await Task
                    .WhenAny(task, Task.Delay(timeSpanTimeout));

            if (completedTask == task)
            {
                // Awaiting rethrows a fault or cancellation from the task. On timeout the fallback
                // is returned instead.
                return await task;
            }

            return resultIfTimeoutExpired;
        }

        public static async Task<T> WithTimeout<T>(this Task<T> task, int millisecondsTimeout, T resultIfTimeoutExpired)
        {
            Task completedTask =
                await Task
                    .WhenAny(task, Task.Delay(millisecondsTimeout));

            if (completedTask == task)
            {
                return await task;
            }

            return resultIfTimeoutExpired;
        }

        public static async Task WithMinDuration(this Task task, int millisecondsDuration)
        {
            // Completes only after both the task and the delay finish. For example, a 200 ms task
            // with a 1000 ms minimum ends at about 1000 ms, while a 1500 ms task ends at 1500 ms.
            await Task
                .WhenAll(task, Task.Delay(millisecondsDuration));
            await task;
        }

        public static async Task WithMinDuration(this Task task, TimeSpan timeSpanDuration)
        {
            await Task
                .WhenAll(task, Task.Delay(timeSpanDuration));
            await task;
        }

        public static async Task<T> WithMinDuration<T>(this Task<T> task, int millisecondsDuration)
        {
            await Task
                .WhenAll(task, Task.Delay(millisecondsDuration));

            return await task;
        }

        public static async Task<T> WithMinDuration<T>(this Task<T> task, TimeSpan timeSpanDuration)
        {
            await Task
                .WhenAll(task, Task.Delay(timeSpanDuration));

            return await task;
        }

        public static async Task WithCancellationToken(this Task task, CancellationToken cancellationToken)
        {
            // Completes as canceled when the token fires, which lets WhenAny pick it as the
            // winner.
            var cancellationTcs = new TaskCompletionSource<object>();

            using (cancellationToken.Register(() => cancellationTcs.TrySetCanceled()))
            {
                // The outer await yields the winning task and the inner one unwraps its outcome. A
                // fired token throws TaskCanceledException; otherwise the task's own result or
                // fault comes through.
                await await Task.WhenAny(task, cancellationTcs.Task);
            }
        }

        public static async Task<T> WithCancellationToken<T>(
            this Task<T> task, CancellationToken cancellationToken)
        {
            var cancellationTcs = new TaskCompletionSource<T>();

            using (cancellationToken.Register(() => cancellationTcs.TrySetCanceled()))
            {
                return await await Task.WhenAny(task, cancellationTcs.Task);
            }
        }
    }
}

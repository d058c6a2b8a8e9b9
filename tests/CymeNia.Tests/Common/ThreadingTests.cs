/*
 * Checks the threading helpers. AsyncResourceLocker and ResourceLocker admit one holder at a time
 * and hand back a disposable that releases access. SingleThreadExecutor turns away a second run
 * while one is in progress. The Task extensions stop waiting without ending the task, and
 * RaiseEventAsync awaits every subscribed async handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.Extensions;
using CymeNia.Common.Threading;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class ThreadingTests
    {
        [Fact]
        public async Task AsyncResourceLockerAdmitsOneHolderAndCancelsAWait()
        {
            IAsyncResourceLocker locker = new AsyncResourceLocker();
            // The returned disposable is the held access. Nothing is released until it is disposed
            // near the end of the test.
            var access = await locker.GetAccessAsync();

            // TryGetAccess does not wait: with access already taken, it sets isAccessed to false.
            // Disposing what it returns must not release the first holder, as the still-pending
            // wait below shows.
            using (locker.TryGetAccess(out var isAccessed))
            {
                Assert.False(isAccessed);
            }

            // The token cancels after 50 ms, so this wait behind the held access is expected to
            // end with OperationCanceledException.
            var cancellation = new CancellationTokenSource(50);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => locker.GetAccessAsync(cancellation.Token));

            // A new wait stays pending until the held access is disposed. It then completes, and
            // its own access is disposed in turn.
            var waiting = locker.GetAccessAsync();
            Assert.False(waiting.IsCompleted);
            access.Dispose();
            (await waiting).Dispose();
        }

        [Fact]
        public async Task SingleThreadExecutorRefusesASecondRunWhileOneIsRunning()
        {
            var executor = new SingleThreadExecutor();
            var release = new TaskCompletionSource<bool>();

            // The first run is held open on release.Task, which keeps IsExecuting true. A second
            // TryExecuteAsync made meanwhile returns false.
            var first = executor.TryExecuteAsync(() => release.Task);
            Assert.True(executor.IsExecuting);
            Assert.False(await executor.TryExecuteAsync(() => Task.CompletedTask));

            release.SetResult(true);
            // TryExecuteAsync returns true for a run it carried out. Once that run ends the
            // executor is free again and accepts a new run.
            Assert.True(await first);
            Assert.False(executor.IsExecuting);
            Assert.True(await executor.TryExecuteAsync(() => Task.CompletedTask));
        }

        [Fact]
        public void ResourceLockerReleasesOnlyWhatItTook()
        {
            var locker = new ResourceLocker();
            // The outer using takes the lock. The inner attempt fails, and disposing it leaves
            // IsLocked true, so a failed attempt releases nothing.
            using (locker.TryGetAccess(out var first))
            {
                Assert.True(first);
                using (locker.TryGetAccess(out var second))
                {
                    Assert.False(second);
                }

                Assert.True(locker.IsLocked);
            }

            Assert.False(locker.IsLocked);
            // ReleaseAccess on an unlocked locker returns false rather than throwing.
            Assert.False(locker.ReleaseAccess());
        }

        [Fact]
        public async Task TaskExtensionsTimeOutAndCancelTheWaitOnly()
        {
            var never = new TaskCompletionSource<int>().Task;

            // Without a fallback value, WithTimeout gives false when the task outlasts the 20 ms
            // limit.
            Assert.False(await Task.Delay(1000).WithTimeout(20));
            // With a fallback value, a timeout returns that value, here -1. A task that finishes
            // in time returns its own result, 5, on the next line.
            Assert.Equal(-1, await never.WithTimeout(20, -1));
            Assert.Equal(5, await Task.FromResult(5).WithTimeout(1000, -1));
            // Cancelling the token ends the wait with OperationCanceledException, while never
            // stays incomplete.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => never.WithCancellationToken(new CancellationTokenSource(20).Token));
        }

        [Fact]
        public async Task AsyncEventsWaitForEveryHandler()
        {
            var finished = 0;
            EventHandlerAsync<EventArgs> handler = null;
            // Raising with no subscribers means calling it on a null delegate, and that is
            // expected to complete without throwing.
            await handler.RaiseEventAsync(this, EventArgs.Empty);

            handler += async (sender, args) => { await Task.Delay(30); Interlocked.Increment(ref finished); };
            handler += async (sender, args) => { await Task.Delay(10); Interlocked.Increment(ref finished); };
            // Both handlers have finished when the await returns, including the slower 30 ms one,
            // so the count is 2.
            await handler.RaiseEventAsync(this, EventArgs.Empty);

            Assert.Equal(2, finished);
        }
    }
}

/*
 * Checks that LastRequestedActionExecutor, while one action runs, keeps only the newest request
 * and runs it once the running action finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CymeNia.Wpf.Infrastructure;
using Xunit;

namespace CymeNia.Tests.Wpf
{
    public class LastRequestedActionExecutorTests
    {
        [Fact]
        public async Task RunsOnlyTheLatestRequestAfterTheRunningOne()
        {
            var executor = new LastRequestedActionExecutor();
            var runs = new List<string>();
            var firstCanFinish = new TaskCompletionSource<bool>();
            Func<Task> first = async () =>
            {
                runs.Add("first");
                await firstCanFinish.Task;
            };
            Func<Task> second = () => Record(runs, "second");
            Func<Task> third = () => Record(runs, "third");

            var running = executor.DoAsync(first);
            // These awaits return while first is still blocked, or the test would hang before
            // SetResult; the repeated first and the waiting second are dropped in favour of third.
            await executor.DoAsync(first);
            await executor.DoAsync(second);
            await executor.DoAsync(third);
            firstCanFinish.SetResult(true);
            await running;
            // With nothing running, a new request runs straight away, so second lands after third.
            await executor.DoAsync(second);

            Assert.Equal(new[] { "first", "third", "second" }, runs);
        }

        private static Task Record(List<string> runs, string name)
        {
            runs.Add(name);
            return Task.CompletedTask;
        }
    }
}

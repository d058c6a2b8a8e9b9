/*
 * Declares an IsExecuting flag and an attempt to run an async action that yields a bool.
 */
using System;
using System.Threading.Tasks;

namespace CymeNia.Common.Threading
{
    public interface ISingleThreadExecutor
    {
        bool IsExecuting { get; }

        Task<bool> TryExecuteAsync(Func<Task> asyncAction);
    }
}

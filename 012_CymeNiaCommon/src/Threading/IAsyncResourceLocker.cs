/*
 * Declares getting access to a resource as an IDisposable in three ways: by a try that reports
 * success, by awaiting, or by blocking, the last two with cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CymeNia.Common.Threading
{
    public interface IAsyncResourceLocker
    {
        IDisposable TryGetAccess(out bool isAccessed);

        Task<IDisposable> GetAccessAsync(CancellationToken cancellationToken = default);

        IDisposable GetAccess(CancellationToken cancellationToken);
    }
}

/*
 * Declares a locked flag and calls that try to get access and release it.
 */
using System;

namespace CymeNia.Common.Threading
{
    public interface IResourceLocker
    {
        bool IsLocked { get; }

        IDisposable TryGetAccess(out bool isAccessed);

        bool TryGetAccess();

        bool ReleaseAccess();
    }
}

/*
 * A non-blocking lock built on one int flag, 1 when held and 0 when free. The flag is flipped
 * atomically, so only one caller wins.
 */
using System;
using System.Threading;

namespace CymeNia.Common.Threading
{
    public class ResourceLocker : IResourceLocker
    {
        private int _isLocked;

        public bool IsLocked
        {
            get { return _isLocked == 1; }
        }

        public IDisposable TryGetAccess(out bool isAccessed)
        {
            bool isAccessedLocal = isAccessed =
                Interlocked.Exchange(ref _isLocked, 1) == 0;
            return new AnonymousDisposable(() =>
            {
                if (isAccessedLocal)
                {
                    ReleaseAccess();
                }
            });
        }

        public bool TryGetAccess()
        {
            return Interlocked.Exchange(ref _isLocked, 1) == 0;
        }

        public bool ReleaseAccess()
        {
            // Returns true only if the lock was held, so releasing a free lock returns false. Any
            // caller can release it.
            return Interlocked.Exchange(ref _isLocked, 0) == 1;
        }
    }
}

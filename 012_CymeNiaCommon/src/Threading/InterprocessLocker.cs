/*
 * Holds a named, machine-global mutex on a dedicated thread until Release or Dispose signals a
 * manual-reset event. Another process can then open the name with TryOpenExisting and wait on the
 * mutex. WaitOneAsync resets the event and the flag, then starts the holding thread. That thread
 * acquires the mutex, blocks on the event, and finally releases the mutex.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace CymeNia.Common.Threading
{
    public class InterprocessLocker : IDisposable
    {
        private readonly ManualResetEvent _manualResetEvent;
        private readonly Mutex _mutex;
        /// <summary>
        /// 0 while a hold is active and 1 once released. Each WaitOneAsync resets it to 0, so only
        /// the first Release or Dispose per cycle sets the event.
        /// </summary>
        private int _isReleased;
        private bool _isDisposed;

        public string Name { get; }

        public InterprocessLocker(bool initiallyOwned)
        {
            _manualResetEvent = new ManualResetEvent(initialState: false);
            Name = GenerateLockerName();
            _mutex = CreateMutex();
            if (initiallyOwned)
            {
                // The owning task is not awaited, so ownership begins only once the thread
                // acquires the mutex.
                WaitOneAsync().Forget();
            }
        }

        private InterprocessLocker(string name, Mutex mutex)
        {
            _manualResetEvent = new ManualResetEvent(initialState: false);
            Name = name;
            _mutex = mutex;
        }

        public Task WaitOneAsync()
        {
            _manualResetEvent.Reset();
            Interlocked.Exchange(ref _isReleased, 0);
            // LongRunning gives the blocking wait its own thread instead of tying up a pool
            // thread.
            return Task
                .Factory
                .StartNew(Wait, TaskCreationOptions.LongRunning);
        }

        public void Release()
        {
            if (Interlocked.Exchange(ref _isReleased, 1) == 0 && !_isDisposed)
            {
                _manualResetEvent.Set();
            }
        }

        public void Dispose()
        {
            _isDisposed = true;
            if (Interlocked.Exchange(ref _isReleased, 1) == 0)
            {
                _manualResetEvent.Set();
            }
            _manualResetEvent.Dispose();
            _mutex.Dispose();
        }

        public static bool TryOpenExisting(string name, out InterprocessLocker interprocessLocker)
        {
            Mutex mutex;
            bool result = Mutex.TryOpenExisting(name, out mutex);
            interprocessLocker = result ? new InterprocessLocker(name, mutex) : null;
            return result;
        }

        private void Wait()
        {
            try
            {
                // Mutex ownership belongs to this thread, so acquisition and release both happen
                // here.
                _mutex.WaitOne();
                _manualResetEvent.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // On close of app without a waiting token.
                _manualResetEvent.WaitOne();
            }
            finally
            {
                // After disposal the mutex object is closed, so releasing it is skipped.
                if (!_isDisposed)
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        private static string GenerateLockerName()
        {
            // A fresh GUID under the Global prefix gives a unique name visible across sessions.
            return $"Global\\{Guid.NewGuid()}";
        }

        private Mutex CreateMutex()
        {
            // Everyone gets full control, so processes under other accounts can open and wait on
            // the mutex.
            MutexAccessRule allowEveryoneRule =
                new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            MutexSecurity mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(allowEveryoneRule);

            bool createdNew;
            return new Mutex(initiallyOwned: false, name: Name, createdNew: out createdNew, mutexSecurity: mutexSecurity);
        }
    }
}

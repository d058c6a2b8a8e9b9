/*
 * Keeps one instance per machine with a named global semaphore that starts at zero. The process
 * that creates it parks a one-shot thread-pool wait on it. CloseAnotherInstance releases one
 * count, which a waiting process consumes before it cleans up and exits, and then the caller
 * starts waiting itself. Dispose unregisters the wait and closes the semaphore.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace CymeNia.Common.SingleApplication
{
    public static class SingleInstancePerMachineApp
    {
        private static Semaphore _singleInstancePerMachineSemaphore;
        private static RegisteredWaitHandle _registeredWaitHandle;

        public static bool TryInitializeInstance(string uniqueName)
        {
            bool result;

            // The Builtin Users group gets full control, so processes under other accounts can
            // open and release the same object.
            var semaphoreSecurity = new SemaphoreSecurity();
            var rule = new SemaphoreAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                SemaphoreRights.FullControl,
                AccessControlType.Allow);
            semaphoreSecurity.AddAccessRule(rule);

            // Initial count 0 and maximum 1 mean waiters block until a release. result is true
            // only when this call created the semaphore.
            _singleInstancePerMachineSemaphore = new Semaphore(0, 1, @"Global\" + uniqueName, out result, semaphoreSecurity);

            if(result)
                WaitForCloseRequestInBackground();

            return result;
        }

        public static void CloseAnotherInstance()
        {
            _singleInstancePerMachineSemaphore.Release();
            WaitForCloseRequestInBackground();
        }

        public static  void Dispose()
        {
            if (_registeredWaitHandle != null && _singleInstancePerMachineSemaphore !=null)
            {
                _registeredWaitHandle.Unregister(null);
                _registeredWaitHandle = null;
            }

            if (_singleInstancePerMachineSemaphore != null)
            {
                _singleInstancePerMachineSemaphore.Dispose();
                _singleInstancePerMachineSemaphore = null;
            }
        }

        private static void WaitForCloseRequestInBackground()
        {
            // An infinite, execute-once wait: when a release arrives, the callback cleans up and
            // ends the process with exit code 0.
            _registeredWaitHandle = ThreadPool.RegisterWaitForSingleObject(_singleInstancePerMachineSemaphore,
                (state, b) =>
                {
                    Dispose();
                    Environment.Exit(0);
                } , null, Timeout.Infinite, true);

        }
    }
}

/*
 * Makes the calling thread act as the user of the active Windows session. GetSessionUserToken
 * enumerates terminal sessions, falls back to the console session when none is active, queries
 * that session's user token and duplicates it as a primary token. ImpersonateAsCurrentUser then
 * impersonates with that token and returns the context the caller disposes to revert. When no
 * token is obtained, it throws InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.SystemUtilities
{
    [UsedImplicitly]
    public class Impersonator : IImpersonator
    {
        /// <summary>
        /// Marks that no active session was found; the console-session call also returns this value
        /// when no session is attached.
        /// </summary>
        private const uint InvalidSessionId = 0xFFFFFFFF;
        /// <summary>
        /// A zero handle selects the local server for session enumeration.
        /// </summary>
        private static readonly IntPtr WtsCurrentServerHandle = IntPtr.Zero;

        /// <summary>
        /// The caller must dispose the result to revert; the duplicated token handle is closed
        /// here once impersonation has taken its own copy.
        /// </summary>
        public IDisposable ImpersonateAsCurrentUser()
        {
            var tokenHandle = IntPtr.Zero;

            // The throw comes before the try, so the finally that closes the handle runs only
            // after a token was obtained.
            if (!GetSessionUserToken(ref tokenHandle))
            {
                throw new InvalidOperationException("Not enough permissions for impersonation");
            }

            try
            {
                return WindowsIdentity.Impersonate(tokenHandle);
            }
            finally
            {
                CloseHandle(tokenHandle);
            }
        }

        private static bool GetSessionUserToken(ref IntPtr phUserToken)
        {
            var result = false;

            var hImpersonationToken = IntPtr.Zero;
            var activeSessionId = InvalidSessionId;
            var pSessionInfo = IntPtr.Zero;
            var sessionCount = 0;

            // Get a handle to the user access token for the current active session.
            if (WTSEnumerateSessions(WtsCurrentServerHandle, 0, 1, ref pSessionInfo, ref sessionCount) != 0)
            {
                // The buffer is a native array of WtsSessionInfo records, walked by advancing a
                // raw address by the marshaled record size.
                var arrayElementSize = Marshal.SizeOf(typeof(WtsSessionInfo));
                var current = pSessionInfo.ToInt64();

                for (var i = 0; i < sessionCount; i++)
                {
                    var si = (WtsSessionInfo)Marshal.PtrToStructure(new IntPtr(current), typeof(WtsSessionInfo));
                    current += arrayElementSize;

                    // If several sessions are active, the last one enumerated wins.
                    if (si.State == WtsConnectstateClass.WtsActive)
                    {
                        activeSessionId = si.SessionID;
                    }
                }

                // The buffer is freed only when enumeration succeeded, since only then was it
                // allocated.
                WTSFreeMemory(pSessionInfo);
            }

            if (activeSessionId == InvalidSessionId)
            {
                // If enumerating did not work, fall back to the old method
                activeSessionId = WTSGetActiveConsoleSessionId();
            }

            // If the query fails, result stays false and phUserToken is untouched, which makes
            // ImpersonateAsCurrentUser throw.
            if (WTSQueryUserToken(activeSessionId, ref hImpersonationToken) != 0)
            {
                // Convert the impersonation token to a primary token
                result = DuplicateTokenEx(hImpersonationToken, 0, IntPtr.Zero, (int)SecurityImpersonationLevel.SecurityImpersonation, (int)TokenType.TokenPrimary, ref phUserToken);

                // The source token is closed whether or not duplication succeeded; only the
                // duplicate is handed back.
                CloseHandle(hImpersonationToken);
            }

            return result;
        }

        #pragma warning disable CA1401 // P/Invokes should not be visible
        [DllImport("advapi32.dll", EntryPoint = "DuplicateTokenEx")]
        private static extern bool DuplicateTokenEx(IntPtr existingTokenHandle, uint dwDesiredAccess, IntPtr lpTokenAttributes, int impersonationLevel, int tokenType, ref IntPtr duplicateTokenHandle);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hSnapshot);
        #pragma warning restore CA1401 // P/Invokes should not be visible

        private enum SecurityImpersonationLevel
        {
            SecurityAnonymous = 0,
            SecurityIdentification = 1,
            SecurityImpersonation = 2,
            SecurityDelegation = 3,
        }

        private enum TokenType
        {
            TokenPrimary = 1,
            TokenImpersonation = 2
        }

        #pragma warning disable CA1401 // P/Invokes should not be visible
        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("Wtsapi32.dll")]
        private static extern uint WTSQueryUserToken(uint sessionId, ref IntPtr phToken);
        #pragma warning restore CA1401 // P/Invokes should not be visible

        /// <summary>
        /// Field order and types mirror the native session record so PtrToStructure reads it
        /// correctly; the station name is marshaled as an ANSI string pointer.
        /// </summary>
        private struct WtsSessionInfo
        {
            public readonly uint SessionID;

            [MarshalAs(UnmanagedType.LPStr)]
            public readonly string pWinStationName;

            public readonly WtsConnectstateClass State;
        }

        #pragma warning disable CA1401 // P/Invokes should not be visible
        #pragma warning disable S807 // P/Invocation signature mismatch
        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern int WTSEnumerateSessions(
            IntPtr hServer,
            [MarshalAs(UnmanagedType.U4)] int reserved,
            [MarshalAs(UnmanagedType.U4)] int version,
            ref IntPtr ppSessionInfo,
            [MarshalAs(UnmanagedType.U4)] ref int pCount);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);
        #pragma warning restore S807 // P/Invocation signature mismatch
        #pragma warning restore CA1401 // P/Invokes should not be visible

        /// <summary>
        /// The members rely on implicit ordinals 0 to 8 that match the native connection-state
        /// values, so WtsActive must stay 0 and the order must not change.
        /// </summary>
        private enum WtsConnectstateClass
        {
            WtsActive,
            WtsConnected,
            WtsShadow,
            WtsDisconnected,
            WtsIdle,
            WtsListen,
            WtsReset,
            WtsDown,
            WtsInit,
        }
    }
}

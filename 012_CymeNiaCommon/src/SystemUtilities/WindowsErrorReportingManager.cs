/*
 * Stops Windows from showing the crash dialog and critical-error message boxes for this process by
 * adding two flags to its error mode.
 */
using System;
using System.Runtime.InteropServices;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.SystemUtilities
{
    [UsedImplicitly]
    public class WindowsErrorReportingManager : IWindowsErrorReportingManager
    {
        #pragma warning disable CA1401 // P/Invokes should not be visible
        #pragma warning disable S807 // P/Invocation signature mismatch
        [DllImport("kernel32.dll")]
        private static extern ErrorModes SetErrorMode(ErrorModes mode);
        #pragma warning restore S807 // P/Invocation signature mismatch
        #pragma warning restore CA1401 // P/Invokes should not be visible

        public void DisableErrorReporting()
        {
            // SetErrorMode returns the previous mode. The inner call briefly sets 0 to read it,
            // and the outer call writes it back with the two flags added. For a previous mode of
            // 0x8000, the new mode is 0x8003.
            SetErrorMode(SetErrorMode(ErrorModes.SYSTEM_DEFAULT) | ErrorModes.SEM_NOGPFAULTERRORBOX | ErrorModes.SEM_FAILCRITICALERRORS);
        }

        [Flags]
        private enum ErrorModes : uint
        {
            SYSTEM_DEFAULT = 0x0,
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOOPENFILEERRORBOX = 0x8000
        }
    }
}

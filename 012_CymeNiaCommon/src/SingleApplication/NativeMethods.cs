/*
 * Wraps the Windows shell routine that splits a command-line string into arguments. It copies each
 * argument into a managed string array and frees the native buffer in the finally block. It also
 * declares a delegate shape for window-message handlers.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace CymeNia.Common.SingleApplication
{
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);

        public static string[] CommandLineToArgvW(string cmdLine)
        {
            IntPtr argv = IntPtr.Zero;
            try
            {
                int numArgs = 0;

                argv = CommandLineToArgvW(cmdLine, out numArgs);
                // A null pointer means the shell call failed, so an exception is raised instead of
                // reading the array.
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                string[] result = new string[numArgs];
                for (int i = 0; i < numArgs; ++i)
                {
                    // The native result is an array of pointers, so entry i sits i pointer-widths
                    // in; for example, offset 16 for i = 2 in a 64-bit process.
                    IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }
                return result;
            }
            finally
            {
                LocalFree(argv);
            }
        }
    }
}

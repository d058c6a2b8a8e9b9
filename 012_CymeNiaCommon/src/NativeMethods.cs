/*
 * Declares user32 functions that find windows, read their position and style bits, and post
 * messages to them, together with a struct shaped like the Win32 RECT for the position.
 */
using System;
using System.Runtime.InteropServices;

namespace CymeNia.Common
{
    public static class NativeMethods
    {
        /// <summary>
        /// Index passed to GetWindowLong to read the window's style bits.
        /// </summary>
        public const int GwlStyle = -16;

        /// <summary>
        /// Sequential layout keeps the four fields in the order of the Win32 RECT, which
        /// GetWindowRect fills in screen coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            /// <summary>
            /// For Left 100 and Right 900 the width is 800; Height works the same way from Top and
            /// Bottom.
            /// </summary>
            public int Width => Right - Left;

            public int Height => Bottom - Top;
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, out Rect rect);

        /// <summary>
        /// The message is only queued, and the call returns without waiting for the target window
        /// to handle it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int index);
    }
}

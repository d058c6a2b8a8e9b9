using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.WindowsManager
{
    [UsedImplicitly]
    public class WindowsManager : IWindowsManager
    {
        /// <summary>
        /// Win32 ShowWindow commands, FlashWindowEx flags and SetWindowPos values used by the calls
        /// below.
        /// </summary>
        private const int SwMinimize = 6;
        private const int SwRestore = 9;
        private const uint FlashWAll = 3;
        private const int HwndNoTopmost = -2;
        private const int HwndTopmost = -1;
        private const int SwpNoMove = 0x0002;
        private const int SwpNoSize = 0x0001;

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            /// <summary>
            /// The size of the structure in bytes.
            /// </summary>
            public uint cbSize;

            /// <summary>
            /// A Handle to the Window to be Flashed. The window can be either opened or minimized.
            /// </summary>
            public IntPtr hwnd;

            /// <summary>
            /// The Flash Status.
            /// </summary>
            public uint dwFlags;

            /// <summary>
            /// The number of times to Flash the window.
            /// </summary>
            public uint uCount;

            /// <summary>
            /// The rate at which the Window is to be flashed, in milliseconds. If Zero, the function uses the default cursor blink rate.
            /// </summary>
            public uint dwTimeout;
        }

        private delegate bool WndEnumProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "FlashWindowEx")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        // ReSharper disable once BuiltInTypeReferenceStyle
        [DllImport("user32.dll")]
        private static extern IntPtr EnumThreadWindows(int dwThreadId, WndEnumProc lpfn, IntPtr lParam);

        // ReSharper disable once BuiltInTypeReferenceStyle
        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int wFlags);

        /// <summary>
        /// FindWindow with a null class matches the exact window title. When no window matches, the
        /// call does nothing.
        /// </summary>
        public void HideWindow(string windowName)
        {
            // ReSharper disable once IntroduceOptionalParameters.Global
            IntPtr windowHandle = FindWindow(null, windowName);
            if (!windowHandle.Equals(IntPtr.Zero))
            {
                // ShowWindowAsync posts the request and returns without waiting for the target
                // window to act on it.
                ShowWindowAsync(windowHandle, SwMinimize);
            }
        }

        public void ShowWindow(string windowName)
        {
            // ReSharper disable once IntroduceOptionalParameters.Global
            IntPtr windowHandle = FindWindow(null, windowName);
            if (!windowHandle.Equals(IntPtr.Zero))
            {
                ShowWindowAsync(windowHandle, SwRestore);
            }
        }

        public void FlashWindow(string windowName, int times)
        {
            // ReSharper disable once IntroduceOptionalParameters.Global
            IntPtr windowHandle = FindWindow(null, windowName);
            if (!windowHandle.Equals(IntPtr.Zero))
            {
                FlashWindow(windowHandle, times);
            }
        }

        /// <summary>
        /// This overload matches by window class instead of title, which stays stable if the title
        /// changes.
        /// </summary>
        public void FlashWindowByClassName(string windowClassName, int times)
        {
            IntPtr windowHandle = FindWindow(windowClassName, null);
            if (!windowHandle.Equals(IntPtr.Zero))
            {
                FlashWindow(windowHandle, times);
            }
        }

        /// <summary>
        /// Collects the top-level windows of every thread in this process. Child windows are not
        /// enumerated.
        /// </summary>
        public IReadOnlyCollection<IntPtr> GetCurrentProcessWindows()
        {
            List<IntPtr> windowsHandles = new List<IntPtr>();
            // The delegate is kept in a local variable so it stays alive across the native calls.
            // Returning true continues the enumeration.
            WndEnumProc callBack = (hWnd, lParam) =>
            {
                windowsHandles.Add(hWnd);
                return true;
            };

            ProcessThreadCollection threads = Process.GetCurrentProcess().Threads;
            foreach (ProcessThread processThread in threads)
            {
                EnumThreadWindows(processThread.Id, callBack, IntPtr.Zero);
            }
            return windowsHandles;
        }

        public void PlaceWindowOnTop(string windowName)
        {
            // ReSharper disable once IntroduceOptionalParameters.Global
            IntPtr windowHandle = FindWindow(null, windowName);
            if (!windowHandle.Equals(IntPtr.Zero))
            {
                PlaceWindowOnTop(windowHandle);
            }
        }

        /// <summary>
        /// Making the window topmost and then clearing that flag brings it to the front without
        /// leaving it pinned above other windows.
        /// </summary>
        public void PlaceWindowOnTop(IntPtr windowHandle)
        {
            SetWindowPos(windowHandle, HwndTopmost, 0, 0, 0, 0, SwpNoMove | SwpNoSize); // Don't change the window's size or position.
            SetWindowPos(windowHandle, HwndNoTopmost, 0, 0, 0, 0, SwpNoMove | SwpNoSize);
        }

        private static void FlashWindow(IntPtr windowHandle, int times)
        {
            FLASHWINFO flashWInfo = new FLASHWINFO
            {
                hwnd = windowHandle, // The "handle" to the window to be flashed.
                dwFlags = FlashWAll, // The flash status. Flash the taskbar button and caption.
                uCount = Convert.ToUInt32(times), // The number of times to flash the window.
                dwTimeout = 0, // The rate at which the window is to be flashed, in milliseconds. If Zero, the function uses the default cursor blink rate.
            };
            // FlashWindowEx requires cbSize to hold the structure's size in bytes.
            flashWInfo.cbSize = Convert.ToUInt32(Marshal.SizeOf(flashWInfo));
            FlashWindowEx(ref flashWInfo);
        }
    }
}

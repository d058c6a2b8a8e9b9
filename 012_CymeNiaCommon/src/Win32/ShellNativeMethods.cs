/*
 * Binds shell32's Shell_NotifyIcon with its command codes and the NOTIFYICONDATA layout it reads.
 * A helper fills in only the window handle, the icon id and the struct size.
 */
using System;
using System.Runtime.InteropServices;

namespace CymeNia.Common.Win32
{
    internal static class ShellNativeMethods
    {
        public enum NotifyCommand
        {
            Add = 0,
            Modify = 1,
            Delete = 2
        }

        /// <summary>
        /// The fields must stay in native order; the Unicode character set makes the inline strings
        /// UTF-16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NotifyIconData
        {
            public uint cbSize;
            public IntPtr WindowHandle;
            public uint TaskbarIconId;
            public uint ValidMembers;
            public uint CallbackMessageId;
            public IntPtr IconHandle;

            /// <summary>
            /// Marshaled as an inline fixed-size array, so longer text is cut to fit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string ToolTipText;

            public uint IconState;
            public uint StateMask;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string BalloonText;

            /// <summary>
            /// A single native field that holds either the version or the balloon timeout.
            /// </summary>
            public uint VersionOrTimeout;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string BalloonTitle;

            public uint BalloonFlags;
            public Guid TaskbarIconGuid;
            public IntPtr CustomBalloonIconHandle;

            /// <summary>
            /// Names the icon of the given window with id 0, which is enough to delete it.
            /// </summary>
            public static NotifyIconData CreateDefault(IntPtr windowHandle)
            {
                var data = new NotifyIconData { WindowHandle = windowHandle, TaskbarIconId = 0 };
                // The shell reads cbSize to learn the layout, so the size is measured from the
                // marshaled struct itself.
                data.cbSize = (uint)Marshal.SizeOf(data);
                return data;
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool Shell_NotifyIcon(NotifyCommand command, ref NotifyIconData data);
    }
}

/*
 * Removes a notification-area icon tied to a window by sending the shell a delete command with
 * data built from the handle. A zero handle does nothing.
 */
using System;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.Win32
{
    [UsedImplicitly]
    public class Win32TaskbarIconManager : IWin32TaskbarIconManager
    {
        public void DeleteIcon(IntPtr windowHandle)
        {
            if (windowHandle == IntPtr.Zero)
            {
                return;
            }

            ShellNativeMethods.NotifyIconData data = ShellNativeMethods.NotifyIconData.CreateDefault(windowHandle);
            ShellNativeMethods.Shell_NotifyIcon(ShellNativeMethods.NotifyCommand.Delete, ref data);
        }
    }
}

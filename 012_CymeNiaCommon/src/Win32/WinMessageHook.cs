/*
 * Callback shape for one window message: handle, message id, two parameters and a by-reference
 * handled flag.
 */
using System;

namespace CymeNia.Common.Win32
{
    public delegate IntPtr WinMessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);
}

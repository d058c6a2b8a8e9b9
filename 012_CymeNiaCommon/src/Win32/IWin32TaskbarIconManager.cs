/*
 * Declares deleting the taskbar icon that belongs to a window handle.
 */
using System;

namespace CymeNia.Common.Win32
{
    public interface IWin32TaskbarIconManager
    {
        void DeleteIcon(IntPtr windowHandle);
    }
}

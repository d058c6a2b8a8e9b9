/*
 * Contract for hiding, showing, flashing and raising top-level windows, addressed by window name,
 * class name or handle, and for listing the current process's window handles.
 */
using System;
using System.Collections.Generic;

namespace CymeNia.Common.WindowsManager
{
    public interface IWindowsManager
    {
        void HideWindow(string windowName);

        void ShowWindow(string windowName);

        void FlashWindow(string windowName, int times);

        void FlashWindowByClassName(string windowClassName, int times);

        IReadOnlyCollection<IntPtr> GetCurrentProcessWindows();

        void PlaceWindowOnTop(string windowName);

        void PlaceWindowOnTop(IntPtr windowHandle);
    }
}

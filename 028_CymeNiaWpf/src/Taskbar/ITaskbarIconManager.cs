using System;
using System.Windows;

namespace CymeNia.Wpf.Taskbar
{
    /// <summary>
    ///     Provides means to remove a taskbar icon that stays indefinitely if an application is not gracefully shut-down.
    /// </summary>
    public interface ITaskbarIconManager
    {
        /// <summary>
        ///     Deletes the specified taskbar icon(s).
        /// </summary>
        /// <param name="windowHandle">The associated window handle.</param>
        void DeleteTaskbarIcon(IntPtr windowHandle);

        /// <summary>
        ///     Gets the taskbar icon window handle.
        /// </summary>
        /// <param name="trayIcon">The tray icon.</param>
        IntPtr GetTaskbarIconWindowHandle(FrameworkElement trayIcon);
    }
}

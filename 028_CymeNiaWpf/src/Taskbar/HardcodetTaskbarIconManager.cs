/*
 * Finds and deletes the native window handle behind a tray icon control.
 * GetTaskbarIconWindowHandle uses reflection to read a private iconData field from the control,
 * then a public WindowHandle field from the value stored there. That handle can then be passed to
 * DeleteTaskbarIcon, which hands it to the injected Win32 manager.
 */
using System;
using System.Linq;
using System.Windows;
using System.Reflection;
using CymeNia.Common.Annotations;
using CymeNia.Common.Win32;

namespace CymeNia.Wpf.Taskbar
{
    /// <remarks>
    /// Uses the following hack to get window handle of the task bar icon window.
    /// It is used for preventing of incorrect (because of the bug in Hardcodet API) deleting of task icon:
    /// https://stackoverflow.com/questions/3955319/task-tray-icon-on-mouse-hover-becomes-white-in-wpf-application
    /// </remarks>
    [UsedImplicitly]
    public class HardcodetTaskbarIconManager : ITaskbarIconManager
    {
        private const string IconDataFieldName = "iconData";

        private const string WindowHandleFieldName = "WindowHandle";

        private readonly IWin32TaskbarIconManager _win32TaskbarIconManager;

        public HardcodetTaskbarIconManager(IWin32TaskbarIconManager win32TaskbarIconManager)
        {
            _win32TaskbarIconManager = win32TaskbarIconManager;
        }

        public void DeleteTaskbarIcon(IntPtr windowHandle)
        {
            _win32TaskbarIconManager.DeleteIcon(windowHandle);
        }

        public IntPtr GetTaskbarIconWindowHandle(FrameworkElement trayIcon)
        {
            // Non-public instance fields of the control's runtime type are searched by exact name.
            var iconDataField =
                trayIcon.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == IconDataFieldName);

            if (iconDataField != null)
            {
                var iconDataStructure = iconDataField.GetValue(trayIcon);

                var windowHandleField = iconDataStructure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == WindowHandleFieldName);

                if (windowHandleField != null)
                {
                    // The field value comes back boxed, so it is unboxed straight to IntPtr.
                    return (IntPtr)windowHandleField.GetValue(iconDataStructure);
                }
            }

            // Zero tells the caller that one of the two fields was not found.
            return IntPtr.Zero;
        }
    }
}

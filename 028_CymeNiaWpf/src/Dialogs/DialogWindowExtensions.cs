/*
 * Extension methods that place a window at a fixed offset, either from its owner's top-left corner
 * or from the top-left of the screen work area.
 */
using System.Windows;
using System.Windows.Interop;
using CymeNia.Common;

namespace CymeNia.Wpf.Dialogs
{
    public static class DialogWindowExtensions
    {
        public static void SetStartupLocationByOffsetRelativeToOwner(this Window window, Point offset)
        {
            // Owner must be set, because a null owner makes GetWindowPosition throw. Example:
            // owner at (100, 50) with offset (20, 30) places the window at (120, 80).
            var ownerPosition = GetWindowPosition(window.Owner);

            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = ownerPosition.X + offset.X;
            window.Top = ownerPosition.Y + offset.Y;
        }

        public static void SetStartupLocationByOffsetRelativeToScreen(this Window window, Point offset)
        {
            var systemParametersWorkArea = SystemParameters.WorkArea;

            window.Left = systemParametersWorkArea.Left + offset.X;
            window.Top = systemParametersWorkArea.Top + offset.Y;
        }

        /// <summary>
        /// A maximized WPF window reports its restored position in Left and Top, so its real corner
        /// is read from Win32 GetWindowRect. If that call fails, the code falls back to Left and
        /// Top.
        /// </summary>
        private static Point GetWindowPosition(Window window)
        {
            if (window.WindowState == WindowState.Maximized)
            {
                var rect = new NativeMethods.Rect();
                if (NativeMethods.GetWindowRect(new WindowInteropHelper(window).Handle, out rect))
                {
                    return new Point(rect.Left, rect.Top);
                }
            }

            return new Point(window.Left, window.Top);
        }
    }
}

/*
 * Puts a window back at saved bounds while keeping it on the virtual screen, the area covering all
 * monitors. The size is first capped to that area. The position is then pulled back when the
 * window's center would fall past the screen's right or bottom edge, or before its left or top
 * edge. Empty or all-zero bounds leave the window untouched.
 */
using System.Windows;
using CymeNia.Common.Annotations;

namespace CymeNia.Wpf.Shell
{
    [UsedImplicitly]
    public class ShellPositionResolver : IShellPositionResolver
    {
        public void RestorePreviousBounds(Window window, Rect restoreBounds)
        {
            if (restoreBounds == Rect.Empty || restoreBounds == default(Rect))
            {
                return;
            }

            // Manual startup location stops WPF from overriding the Left and Top values set below.
            window.WindowStartupLocation = WindowStartupLocation.Manual;

            SizeToFit(window, restoreBounds);
            MoveIntoView(window, restoreBounds);
        }

        private static void SizeToFit(FrameworkElement window, Rect restoreBounds)
        {
            window.Height = restoreBounds.Height > SystemParameters.VirtualScreenHeight ? SystemParameters.VirtualScreenHeight : restoreBounds.Height;
            window.Width = restoreBounds.Width > SystemParameters.VirtualScreenWidth ? SystemParameters.VirtualScreenWidth : restoreBounds.Width;
        }

        private static void MoveIntoView(Window window, Rect restoreBounds)
        {
            // Example: with a screen left of 0 and width of 1920, bounds with Left 1800 and Width
            // 400 put the center at 2000, past 1920, so Left becomes 1920 - 400 = 1520.
            if (restoreBounds.Left + (restoreBounds.Width / 2d) > SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft)
            {
                window.Left = SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft - restoreBounds.Width;
            }
            else if (restoreBounds.Left + (restoreBounds.Width / 2d) < SystemParameters.VirtualScreenLeft)
            {
                // A center left of the screen moves the left edge to the screen's left edge; Top
                // is handled the same way below.
                window.Left = SystemParameters.VirtualScreenLeft;
            }
            else
            {
                window.Left = restoreBounds.Left;
            }

            if (restoreBounds.Top + (restoreBounds.Height / 2d) > SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop)
            {
                window.Top = SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop - restoreBounds.Height;
            }
            else if (restoreBounds.Top + (restoreBounds.Height / 2d) < SystemParameters.VirtualScreenTop)
            {
                window.Top = SystemParameters.VirtualScreenTop;
            }
            else
            {
                window.Top = restoreBounds.Top;
            }
        }
    }
}

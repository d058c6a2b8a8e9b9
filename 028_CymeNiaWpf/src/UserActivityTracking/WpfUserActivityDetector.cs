/*
 * Raises UserActivityDetected whenever any window sees mouse movement, a mouse button press or a
 * key press, by registering class handlers for the tunneling preview events on Window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.UserActivityTracking;

namespace CymeNia.Wpf.UserActivityTracking
{
    [UsedImplicitly]
    public sealed class WpfUserActivityDetector : IUserActivityDetector
    {
        public event EventHandler UserActivityDetected;

        public WpfUserActivityDetector()
        {
            // Class handlers apply to every Window instance and cannot be removed, so each new
            // detector adds another set that stays for the process lifetime.
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseMoveEvent, new MouseEventHandler(WindowOnPreviewMouseMove));
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(WindowOnPreviewMouseDown));
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler(WindowOnPreviewKeyDown));
        }

        private void WindowOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every input event raises the event once; no throttling happens here.
            UserActivityDetected.RaiseEvent(this);
        }

        private void WindowOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            UserActivityDetected.RaiseEvent(this);
        }

        private void WindowOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            UserActivityDetected.RaiseEvent(this);
        }
    }
}

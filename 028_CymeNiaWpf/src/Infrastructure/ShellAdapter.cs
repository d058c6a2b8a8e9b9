/*
 * Wraps a WPF Window behind IShell, forwarding its activation events and exposing its visibility,
 * activity and minimized state. The getters for activity and window state read through the
 * window's Dispatcher, so they can be called from threads other than the UI thread. When closing
 * is not allowed, the constructor turns closing and minimizing into hiding and shows the window
 * again whenever it is activated. Hide awaits the Hiding subscribers, which can clear
 * ShouldHideShell to keep the window visible, before it hides the window and raises Hidden.
 */
using System;
using System.Linq;
using System.Windows;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;

namespace CymeNia.Wpf.Infrastructure
{
    [UsedImplicitly]
    public class ShellAdapter : IShell
    {
        public event EventHandler Shown;

        public event EventHandlerAsync<ShellHidingEventArgs> Hiding;

        public event EventHandler Hidden;

        public event EventHandler Activated;

        public event EventHandler Deactivated;

        private readonly Window _window;

        public bool IsVisible
        {
            get
            {
                return _window.IsVisible;
            }
        }

        public bool IsActive
        {
            get
            {
                var isActive = false;

                // Dispatcher.Invoke runs synchronously, so the captured local holds the window's
                // value before it is returned.
                _window.Dispatcher.Invoke(() => isActive = _window.IsActive);

                return isActive;
            }
        }

        public bool IsAnyChildViewActive
        {
            get
            {
                var isAnyChildWindowActive = false;

                _window.Dispatcher.Invoke(() =>
                    isAnyChildWindowActive = _window.OwnedWindows.OfType<Window>().Any(w => w.IsActive));

                return isAnyChildWindowActive;
            }
        }

        public bool IsMinimized
        {
            get
            {
                var isMinimized = false;

                _window.Dispatcher.Invoke(() => isMinimized = (_window.WindowState == WindowState.Minimized));

                return isMinimized;
            }
        }

        public ShellAdapter(Window window, bool allowCloseWindow)
        {
            _window = window;

            _window.Activated += (sender, e) => Activated.RaiseEvent(this);
            _window.Deactivated += (sender, e) => Deactivated.RaiseEvent(this);

            if (!allowCloseWindow)
            {
                // In this mode every activation calls Show, which raises Shown again each time.
                _window.Activated += (sender, e) => Show();
                _window.Closing += (sender, e) =>
                {
                    // Cancelling the close keeps the Window object alive so it can be shown again;
                    // the window is hidden instead.
                    e.Cancel = true;
                    Hide();
                };

                _window.StateChanged += WindowOnStateChanged;
            }
        }

        public void Show()
        {
            _window.Show();
            Shown.RaiseEvent(this);
        }

        /// <summary>
        /// Being async void, Hide cannot be awaited, so the window may still be visible when the
        /// call returns.
        /// </summary>
        public async void Hide()
        {
            var shellHidingEventArgs = new ShellHidingEventArgs(shouldHideShell: true);

            // All Hiding subscribers share one args object; if ShouldHideShell is false after the
            // await, the window stays visible and Hidden is not raised.
            await Hiding.RaiseEventAsync(this, shellHidingEventArgs);

            if (shellHidingEventArgs.ShouldHideShell)
            {
                _window.Hide();
                Hidden.RaiseEvent(this);
            }
        }

        public void Restore()
        {
            SystemCommands.RestoreWindow(_window);
        }

        public void Activate()
        {
            _window.Activate();
            // Setting Topmost on and then off brings the window to the front without leaving it
            // always on top.
            _window.Topmost = true;
            _window.Topmost = false;
            _window.Focus();
        }

        private void WindowOnStateChanged(object sender, EventArgs e)
        {
            if (_window.WindowState == WindowState.Minimized)
            {
                // The state goes back to Normal before hiding, so the next Show displays the
                // window restored rather than minimized.
                _window.WindowState = WindowState.Normal;
                Hide();
            }
        }
    }
}

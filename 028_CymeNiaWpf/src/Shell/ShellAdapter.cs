/*
 * Wraps a WPF Window as the application's IShell. It forwards the window's activation and state
 * events, and reads window state through the Dispatcher so that any thread can query it. It also
 * shows, hides, restores and activates the window. With allowCloseWindow false, closing or
 * minimizing hides the window instead. The four-argument constructor also saves position and state
 * through the settings provider on every close; RestorePreviousState needs that constructor.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Wpf.Infrastructure;

namespace CymeNia.Wpf.Shell
{
    [UsedImplicitly]
    public class ShellAdapter : IShell
    {
        private readonly Window _window;
        private readonly IShellSettingsSettingsProvider _shellSettingsSettingsProvider;
        private readonly IShellPositionResolver _shellPositionResolver;
        /// <summary>
        /// Set from the latest state change by RememberIfWindowWasMaximizedBeforeMinimization;
        /// SaveState reads it so that a window minimized out of Maximized is saved as maximized.
        /// </summary>
        private bool _wasWindowMaximizedBeforeMinimization;
        private WindowState? _previousWindowState;
        /// <summary>
        /// Set by Hide and cleared by Show, Restore and Activate; SaveState counts a hidden window
        /// as minimized.
        /// </summary>
        private bool _isHidden;

        public bool IsVisible => _window.IsVisible;

        public bool IsActive
        {
            get
            {
                var isActive = false;
                // Invoke runs synchronously on the window's thread, so the local is assigned
                // before it is returned.
                _window.Dispatcher.Invoke(
                    () =>
                    {
                        isActive = _window.IsActive;
                    });
                return isActive;
            }
        }

        public bool IsAnyChildViewActive
        {
            get
            {
                var isAnyChildWindowActive = false;
                _window.Dispatcher.Invoke(
                    () =>
                    {
                        isAnyChildWindowActive = _window.OwnedWindows.OfType<Window>().Any(w => w.IsActive);
                    });
                return isAnyChildWindowActive;
            }
        }

        public bool IsMinimized
        {
            get
            {
                var isMinimized = false;
                _window.Dispatcher.Invoke(
                    () =>
                    {
                        isMinimized = _window.WindowState == WindowState.Minimized;
                    });
                return isMinimized;
            }
        }

        public event EventHandler Shown;
        public event EventHandlerAsync<ShellHidingEventArgs> Hiding;
        public event EventHandler Hidden;
        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler StateChanged;

        public ShellAdapter(Window window, bool allowCloseWindow)
        {
            _window = window;

            _window.Activated += (sender, e) => Activated.RaiseEvent(this);
            _window.Deactivated += (sender, e) => Deactivated.RaiseEvent(this);
            _window.StateChanged += (sender, e) => StateChanged.RaiseEvent(this);

            if (!allowCloseWindow)
            {
                _window.Activated += (sender, e) => Show();
                _window.Closing += (sender, e) =>
                {
                    // The close goes through only while the application is shutting down; any
                    // other close is cancelled and turned into a hide.
                    if (CheckIfApplicationIsShuttingDown())
                    {
                        return;
                    }

                    e.Cancel = true;
                    Hide();
                };
                _window.StateChanged += WindowOnStateChanged;
            }
        }

        public ShellAdapter(Window window, bool allowCloseWindow, IShellSettingsSettingsProvider shellSettingsSettingsProvider, IShellPositionResolver shellPositionResolver)
            : this(window, allowCloseWindow)
        {
            _shellSettingsSettingsProvider = shellSettingsSettingsProvider;
            _shellPositionResolver = shellPositionResolver;
            _window.StateChanged += RememberIfWindowWasMaximizedBeforeMinimization;
            _window.Closing += (sender, e) => SaveState();
            // Recording the state on activation gives the first state change a previous state to
            // compare against.
            _window.Activated += (sender, e) => _previousWindowState = _window.WindowState;
        }

        public void SaveState()
        {
            if (_shellSettingsSettingsProvider == null || !_window.IsLoaded)
            {
                return;
            }

            // A window hidden through Hide is saved as minimized even when its WindowState is
            // Normal.
            _shellSettingsSettingsProvider.ShellSettings.WasWindowMinimized = _window.WindowState == WindowState.Minimized || _isHidden;
            _shellSettingsSettingsProvider.ShellSettings.WasWindowMaximized = _window.WindowState == WindowState.Maximized
                || _wasWindowMaximizedBeforeMinimization;
            // && binds before ||, so the live Left, Top and size are saved when the window is
            // Normal, or minimized from a non-maximized state; otherwise the window's
            // RestoreBounds, its normal-state rectangle, is saved.
            _shellSettingsSettingsProvider.ShellSettings.RestoreBounds = _window.WindowState == WindowState.Normal ||
                _window.WindowState == WindowState.Minimized && !_wasWindowMaximizedBeforeMinimization
                    ? new Rect(_window.Left, _window.Top, _window.ActualWidth, _window.ActualHeight)
                    : _window.RestoreBounds;

            _shellSettingsSettingsProvider.SaveChanges();
        }

        public void RestorePreviousState(bool restoreMinimizedState)
        {
            var restoreBounds = _shellSettingsSettingsProvider.ShellSettings.RestoreBounds;
            // Rect.Empty and an all-zero Rect both mean no bounds were saved, so nothing is
            // restored.
            if (restoreBounds == Rect.Empty || restoreBounds == default(Rect))
            {
                return;
            }

            _shellPositionResolver.RestorePreviousBounds(_window, _shellSettingsSettingsProvider.ShellSettings.RestoreBounds);
            // Minimization is not applied here; when it is requested, it waits for the first
            // activation in WindowOnFirstActivated.
            _window.WindowState = _shellSettingsSettingsProvider.ShellSettings.WasWindowMaximized ? WindowState.Maximized : WindowState.Normal;

            if (restoreMinimizedState && _shellSettingsSettingsProvider.ShellSettings.WasWindowMinimized)
            {
                _window.Activated += WindowOnFirstActivated;
            }
        }

        public void Show()
        {
            _window.Show();
            _isHidden = false;
            Shown.RaiseEvent(this);
        }

        /// <summary>
        /// Callers cannot await this async void method; the window hides only if ShouldHideShell is
        /// still true after the Hiding handlers have run.
        /// </summary>
        public async void Hide()
        {
            var e = new ShellHidingEventArgs(true);
            await Hiding.RaiseEventAsync(this, e);

            if (e.ShouldHideShell)
            {
                _window.Hide();
                _isHidden = true;
                Hidden.RaiseEvent(this);
            }
        }

        public void Restore()
        {
            SystemCommands.RestoreWindow(_window);
            _isHidden = false;
        }

        public void Activate()
        {
            _window.Activate();
            // Switching Topmost on and then off brings the window to the front without leaving it
            // always on top.
            _window.Topmost = true;
            _window.Topmost = false;
            _window.Focus();
            _isHidden = false;
        }

        private void WindowOnFirstActivated(object o, EventArgs e)
        {
            // Unsubscribing first means the window is minimized on the first activation only.
            _window.Activated -= WindowOnFirstActivated;
            _window.WindowState = WindowState.Minimized;
        }

        private void WindowOnStateChanged(object sender, EventArgs e)
        {
            if (_window.WindowState == WindowState.Minimized)
            {
                // Resetting to Normal before hiding means the window comes back unminimized the
                // next time it is shown.
                _window.WindowState = WindowState.Normal;
                Hide();
            }
        }

        private void RememberIfWindowWasMaximizedBeforeMinimization(object sender, EventArgs e)
        {
            var windowState = _window.WindowState;
            if (_previousWindowState.HasValue)
            {
                // Example: going from Maximized to Minimized sets the flag, and the next change,
                // such as Minimized to Normal, clears it.
                _wasWindowMaximizedBeforeMinimization = _previousWindowState == WindowState.Maximized && windowState == WindowState.Minimized;
            }

            _previousWindowState = windowState;
        }

        private static bool CheckIfApplicationIsShuttingDown()
        {
            try
            {
                // Reads the non-public static Application.IsShuttingDown property by reflection,
                // and answers false when the property is not found.
                var isShuttingDownPropertyInfo = typeof(Application).GetProperty("IsShuttingDown", BindingFlags.Static | BindingFlags.NonPublic);
                return isShuttingDownPropertyInfo != null && (bool) isShuttingDownPropertyInfo.GetValue(null);
            }
            catch (Exception exception)
            {
                // Exception types rejected by IsCatchableExceptionType are rethrown; the rest are
                // logged and treated as not shutting down.
                if (!exception.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogWarning("Failed to check if application is shutting down.", exception);
                return false;
            }
        }
    }
}

using System;

using CymeNia.Common;
using CymeNia.Wpf.Infrastructure;

namespace CymeNia.Wpf.Shell
{
    /// <summary>
    ///     Represents the WPF/XAML-based application shell.
    /// </summary>
    public interface IShell
    {
        /// <summary>
        ///     Gets a value indicating whether the shell is visible.
        /// </summary>
        /// <value>
        ///     <see langword="true" /> if the shell is visible; otherwise <see langword="false" />.
        /// </value>
        bool IsVisible { get; }

        /// <summary>
        ///     Gets a value indicating whether the shell or one of its inner child-windows is active (has focus).
        /// </summary>
        /// <value>
        ///     <see langword="true" /> if the shell is active; otherwise <see langword="false" />.
        /// </value>
        bool IsActive { get; }

        /// <summary>
        ///     Gets a value indicating whether any of the shell inner views are active (have focus).
        /// </summary>
        /// <value>
        ///     <see langword="true" /> if any of the shell inner views are active; otherwise <see langword="false" />.
        /// </value>
        bool IsAnyChildViewActive { get; }

        /// <summary>
        ///     Gets a value indicating whether the shell is minimized.
        /// </summary>
        /// <value>
        ///     <see langword="true" /> if the shell is minimized; otherwise <see langword="false" />.
        /// </value>
        bool IsMinimized { get; }

        /// <summary>
        ///     Occurs when the shell is shown.
        /// </summary>
        event EventHandler Shown;

        /// <summary>
        ///     Occurs when the shell is hiding.
        /// </summary>
        event EventHandlerAsync<ShellHidingEventArgs> Hiding;

        /// <summary>
        ///     Occurs when the shell is hidden.
        /// </summary>
        event EventHandler Hidden;

        /// <summary>
        ///     Occurs when the shell becomes active.
        /// </summary>
        event EventHandler Activated;

        /// <summary>
        ///     Occurs when the shell becomes inactive.
        /// </summary>
        event EventHandler Deactivated;

        /// <summary>
        ///     Occurs when the state of the shell changes.
        /// </summary>
        event EventHandler StateChanged;

        /// <summary>
        ///     Shows this shell.
        /// </summary>
        void Show();

        /// <summary>
        ///     Hides this shell.
        /// </summary>
        void Hide();

        /// <summary>
        ///     Restores the shell if closed or minimised.
        /// </summary>
        void Restore();

        /// <summary>
        ///     Activates (puts focus to) this shell.
        /// </summary>
        void Activate();

        /// <summary>
        ///     Stores the current shell state.
        ///     This includes window bounds, restore bounds and window state (maximised, normal, minimised).
        /// </summary>
        void SaveState();

        /// <summary>
        ///     Restores the shell to the previous state.
        /// </summary>
        /// <param name="restoreMinimizedState">if set to <see langword="true" />, allows restoring the state to minimized.</param>
        void RestorePreviousState(bool restoreMinimizedState = false);
    }
}

/*
 * Contract for a window-like shell that reports its visibility and focus state, raises lifecycle
 * events, and can be shown, hidden, restored or activated.
 */
using System;
using CymeNia.Common;

namespace CymeNia.Wpf.Infrastructure
{
    public interface IShell
    {
        bool IsVisible { get; }
        bool IsActive { get; }
        bool IsAnyChildViewActive { get; }
        bool IsMinimized { get; }

        event EventHandler Shown;
        /// <summary>
        /// Unlike the other events, Hiding uses an async handler type with its own argument type.
        /// </summary>
        event EventHandlerAsync<ShellHidingEventArgs> Hiding;
        event EventHandler Hidden;
        event EventHandler Activated;
        event EventHandler Deactivated;

        void Show();
        void Hide();
        void Restore();
        void Activate();
    }
}

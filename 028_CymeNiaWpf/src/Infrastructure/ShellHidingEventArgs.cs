using System;

namespace CymeNia.Wpf.Infrastructure
{
    /// <summary>
    /// Hiding handlers set ShouldHideShell to false to keep the shell visible.
    /// </summary>
    public sealed class ShellHidingEventArgs : EventArgs
    {
        public bool ShouldHideShell { get; set; }

        public ShellHidingEventArgs(bool shouldHideShell)
        {
            ShouldHideShell = shouldHideShell;
        }
    }
}

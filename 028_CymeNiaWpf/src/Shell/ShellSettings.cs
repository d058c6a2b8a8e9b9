/*
 * Saved shell window state, written by ShellAdapter in SaveState and read back in
 * RestorePreviousState.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace CymeNia.Wpf.Shell
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public sealed class ShellSettings
    {
        public bool WasWindowMaximized { get; set; }
        public bool WasWindowMinimized { get; set; }
        public Rect RestoreBounds { get; set; }
    }
}

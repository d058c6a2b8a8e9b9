/*
 * Holds a dialog's window plus flags for showing an overlay and for being hidden.
 */
using System.Windows;

namespace CymeNia.Wpf.Dialogs
{
    internal class DialogInfo
    {
        public bool ShouldShowOverlay { get; set; }
        public Window Window { get; set; }
        public bool IsHidden { get; set; }
    }
}

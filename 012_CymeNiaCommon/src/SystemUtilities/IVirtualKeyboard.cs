/*
 * Declares showing a virtual keyboard for a WPF Window, hiding and closing it, and events for when
 * its visibility changes.
 */
using System;
using System.Windows;

namespace CymeNia.Common.SystemUtilities
{
    public interface IVirtualKeyboard
    {
        bool IsShown { get; }

        event EventHandler Showing;

        event EventHandler Hidden;

        void Show(Window window);

        void Hide();

        void Close();
    }
}

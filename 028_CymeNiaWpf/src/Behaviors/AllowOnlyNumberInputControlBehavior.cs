/*
 * Restricts a control to digit input by intercepting three ways text arrives: typed text, the
 * space key and paste. Each handler marks the event handled, or cancels the paste, when any
 * character fails char.IsDigit, so rejected input never reaches the control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class AllowOnlyNumberInputControlBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewTextInput += AssociatedObjectOnPreviewTextInput;
            AssociatedObject.PreviewKeyDown += AssociatedObjectOnPreviewKeyDown;
            DataObject.AddPastingHandler(AssociatedObject, AssociatedObjectOnDataPaste);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewTextInput -= AssociatedObjectOnPreviewTextInput;
            AssociatedObject.PreviewKeyDown -= AssociatedObjectOnPreviewKeyDown;
            DataObject.RemovePastingHandler(AssociatedObject, AssociatedObjectOnDataPaste);
        }

        private static void AssociatedObjectOnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // char.IsDigit accepts any Unicode decimal digit, not only 0-9.
            if (e.Text.Any(c => !char.IsDigit(c)))
            {
                e.Handled = true;
            }
        }

        private static void AssociatedObjectOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked here because a TextBox does not report it through PreviewTextInput.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private static void AssociatedObjectOnDataPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                // Surrounding whitespace is trimmed before the check. An empty paste passes,
                // because Any over no characters is false.
                string text = Convert.ToString(e.DataObject.GetData(DataFormats.Text)).Trim();

                if (text.Any(c => !char.IsDigit(c)))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // Pastes without a text format, such as images or files, are always refused.
                e.CancelCommand();
            }
        }
    }
}

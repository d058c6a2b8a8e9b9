/*
 * Limits a TextBox to digits by guarding three input paths: typed text, the space key and pasted
 * data. The handlers are attached when the behavior attaches and removed when it detaches. Typed
 * or pasted text that holds any non-digit is rejected as a whole rather than filtered.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class AllowOnlyNumberInputTextBoxBehavior : Behavior<TextBox>
    {
        #region Events and Methods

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

        private void AssociatedObjectOnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the whole composition from reaching the TextBox;
            // Char.IsDigit accepts any Unicode decimal digit, not only 0-9.
            if (e.Text.Any(c => !Char.IsDigit(c)))
            {
                e.Handled = true;
            }
        }

        private void AssociatedObjectOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked at key-down, because a WPF TextBox does not deliver it through
            // PreviewTextInput.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void AssociatedObjectOnDataPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                // Trimming is applied only for the check, so " 42 " passes while "4 2" is
                // rejected.
                string text = Convert.ToString(e.DataObject.GetData(DataFormats.Text)).Trim();

                if (text.Any(c => !Char.IsDigit(c)))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // Clipboard data with no text form, such as an image, is refused.
                e.CancelCommand();
            }
        }

        #endregion
    }
}

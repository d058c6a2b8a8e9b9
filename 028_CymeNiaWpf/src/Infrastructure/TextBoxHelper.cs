/*
 * Attached properties for TextBox: a CaretIndex that can sync both ways, and Watermark text and
 * style that only store values. Setting CaretIndex moves the caret and subscribes to
 * SelectionChanged, so later caret moves by the user are copied back into the attached property.
 */
using System.Windows;
using System.Windows.Controls;

namespace CymeNia.Wpf.Infrastructure
{
    public static class TextBoxHelper
    {
        /// <summary>
        /// The default is 0, and the callback runs only on a change. Until a non-zero value is set,
        /// SelectionChanged is never subscribed, so user caret moves are not mirrored.
        /// </summary>
        public static readonly DependencyProperty CaretIndexProperty =
            DependencyProperty.RegisterAttached(
                "CaretIndex",
                typeof(int),
                typeof(TextBoxHelper),
                new PropertyMetadata(OnCaretIndexPropertyChanged));

        /// <summary>
        /// There is no callback, so Watermark and WatermarkStyle only hold values for templates or
        /// styles that read them.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(TextBoxHelper));

        public static readonly DependencyProperty WatermarkStyleProperty =
            DependencyProperty.RegisterAttached("WatermarkStyle", typeof(Style), typeof(TextBoxHelper));

        public static int GetCaretIndex(TextBox dependencyObject)
        {
            return (int)dependencyObject.GetValue(CaretIndexProperty);
        }

        public static void SetCaretIndex(TextBox dependencyObject, int caretIndex)
        {
            dependencyObject.SetValue(CaretIndexProperty, caretIndex);
        }

        public static string GetWatermark(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(WatermarkProperty, value);
        }

        public static Style GetWatermarkStyle(DependencyObject dependencyObject)
        {
            return (Style)dependencyObject.GetValue(WatermarkStyleProperty);
        }

        public static void SetWatermarkStyle(DependencyObject dependencyObject, Style value)
        {
            dependencyObject.SetValue(WatermarkStyleProperty, value);
        }

        private static void OnCaretIndexPropertyChanged(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var textBox = (TextBox)dependencyObject;
            // Removing the handler and adding it again keeps one subscription across repeated
            // changes. It also stops the caret assignment from echoing back through
            // TextBoxOnSelectionChanged.
            textBox.SelectionChanged -= TextBoxOnSelectionChanged;
            textBox.CaretIndex = (int)e.NewValue;
            textBox.SelectionChanged += TextBoxOnSelectionChanged;
        }

        private static void TextBoxOnSelectionChanged(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            // This writes the caret back. If the value differs, the property callback sets the
            // caret to the position it already has. Example: a click at position 5 stores 5, and
            // the callback then sets CaretIndex to 5 without moving it. With a TwoWay binding, the
            // position reaches the source.
            SetCaretIndex(textBox, textBox.CaretIndex);
        }
    }
}

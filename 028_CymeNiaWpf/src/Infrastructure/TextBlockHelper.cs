/*
 * Shows a TextBlock's full text as its tooltip, but only while the text does not fit. Enabling
 * AutoToolTip copies the binding of TextBlock.Text onto a private attached Text property, so that
 * text changes reach OnTextChanged, and it also hooks SizeChanged. Both paths recompute the
 * tooltip through IsTextTrimmed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CymeNia.Wpf.Infrastructure
{
    public static class TextBlockHelper
    {
        /// <summary>
        /// Private, and only ever set by copying the Text binding; its change callback is how
        /// updates to the bound text are noticed.
        /// </summary>
        private static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached(
            "Text",
            typeof(string),
            typeof(TextBlockHelper),
            new PropertyMetadata(null, OnTextChanged));

        public static readonly DependencyProperty AutoToolTipProperty = DependencyProperty.RegisterAttached(
            "AutoToolTip",
            typeof(bool),
            typeof(TextBlockHelper),
            new PropertyMetadata(false, OnAutoToolTipPropertyChanged));

        public static void SetAutoToolTip(DependencyObject element, bool value)
        {
            element.SetValue(AutoToolTipProperty, value);
        }

        public static bool GetAutoToolTip(DependencyObject element)
        {
            return (bool)element.GetValue(AutoToolTipProperty);
        }

        private static void OnAutoToolTipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = (TextBlock)d;
            if ((bool)e.NewValue)
            {
                var bindingExpression = textBlock.GetBindingExpression(TextBlock.TextProperty);
                // Text set directly, without a binding, is not mirrored, so its tooltip is
                // recomputed only on size changes.
                if (bindingExpression != null)
                {
                    textBlock.SetBinding(TextProperty, bindingExpression.ParentBinding);
                }

                textBlock.SizeChanged += TextBlockOnSizeChanged;
            }
            else
            {
                // Disabling leaves the copied binding in place, but OnTextChanged checks
                // AutoToolTip first, so it does nothing afterwards.
                ClearAutoToolTip(textBlock);
                textBlock.SizeChanged -= TextBlockOnSizeChanged;
            }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = (TextBlock)d;
            if (GetAutoToolTip(d))
            {
                SetAutoToolTip(textBlock);
            }
        }

        private static void TextBlockOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.PreviousSize != e.NewSize)
            {
                SetAutoToolTip((TextBlock)sender);
            }
        }

        private static void SetAutoToolTip(TextBlock textBlock)
        {
            var isTrimmed = IsTextTrimmed(textBlock);
            ToolTipService.SetToolTip(textBlock, isTrimmed ? textBlock.Text : null);
        }

        private static void ClearAutoToolTip(TextBlock textBlock)
        {
            ToolTipService.SetToolTip(textBlock, null);
        }

        private static bool IsTextTrimmed(TextBlock textBlock)
        {
            // Measuring with unlimited space makes DesiredSize.Width the width the whole untrimmed
            // text wants.
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            var parent = (FrameworkElement)textBlock.Parent;
            if (parent != null)
            {
                var parentGrid = parent as Grid;
                if (parentGrid != null && parentGrid.ColumnDefinitions.Count > 0)
                {
                    var columnIndex = Grid.GetColumn(textBlock);
                    var columnSpan = Grid.GetColumnSpan(textBlock);
                    // Example: a TextBlock in column 1 with span 2, among columns 50, 80 and 120
                    // wide, counts as trimmed when it wants more than 80 + 120 = 200.
                    return parentGrid.ColumnDefinitions.Skip(columnIndex).Take(columnSpan).Sum(c => c.ActualWidth) < textBlock.DesiredSize.Width;
                }

                return parent.ActualWidth < textBlock.DesiredSize.Width;
            }

            // With no parent, the text counts as trimmed only when it wants more than one unit
            // beyond its own actual width.
            return textBlock.DesiredSize.Width - textBlock.ActualWidth > 1;
        }
    }
}

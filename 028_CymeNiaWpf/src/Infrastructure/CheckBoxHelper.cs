/*
 * Attached properties for check boxes. BoxSize and MarkBrush are only stored for templates to
 * read. The third is a switch that makes a CheckBox toggle as soon as a mouse button goes down,
 * instead of on the usual click. Turning the switch on subscribes one shared static handler to
 * PreviewMouseDown, and turning it off unsubscribes that handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CymeNia.Wpf.Infrastructure
{
    public static class CheckBoxHelper
    {
        public static readonly DependencyProperty BoxSizeProperty
            = DependencyProperty.RegisterAttached(
                "BoxSize",
                typeof(double),
                typeof(CheckBoxHelper));

        public static void SetBoxSize(UIElement element, double value)
        {
            element.SetValue(BoxSizeProperty, value);
        }

        public static double GetBoxSize(UIElement element)
        {
            return (double)element.GetValue(BoxSizeProperty);
        }

        public static readonly DependencyProperty MarkBrushProperty
            = DependencyProperty.RegisterAttached(
                "MarkBrush",
                typeof(Brush),
                typeof(CheckBoxHelper));

        public static void SetMarkBrush(UIElement element, Brush value)
        {
            element.SetValue(MarkBrushProperty, value);
        }

        public static Brush GetMarkBrush(UIElement element)
        {
            return (Brush)element.GetValue(MarkBrushProperty);
        }

        public static readonly DependencyProperty ShouldSwitchOnPreviewMouseDownProperty
            = DependencyProperty.RegisterAttached(
                "ShouldSwitchOnPreviewMouseDown",
                typeof(bool),
                typeof(CheckBoxHelper),
                new PropertyMetadata(false, OnShouldSwitchOnPreviewMouseDownChanged));

        public static void SetShouldSwitchOnPreviewMouseDown(UIElement element, bool value)
        {
            element.SetValue(ShouldSwitchOnPreviewMouseDownProperty, value);
        }

        public static bool GetShouldSwitchOnPreviewMouseDown(UIElement element)
        {
            return (bool)element.GetValue(ShouldSwitchOnPreviewMouseDownProperty);
        }

        private static void OnShouldSwitchOnPreviewMouseDownChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // This property must be set on a CheckBox, because on any other element this cast
            // throws.
            var checkBox = (CheckBox)dependencyObject;
            if ((bool)e.NewValue)
            {
                checkBox.PreviewMouseDown += CheckBoxOnPreviewMouseDown;
            }
            else
            {
                checkBox.PreviewMouseDown -= CheckBoxOnPreviewMouseDown;
            }
        }

        private static void CheckBoxOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            // IsChecked is a nullable bool, so true and false swap, but an indeterminate null
            // value stays null.
            checkBox.IsChecked = !checkBox.IsChecked;
            // Marking the event handled keeps the normal click handling from toggling the box a
            // second time; this runs for every mouse button, not only the left one.
            e.Handled = true;
        }
    }
}

/*
 * Lets a command run when a mouse button is released over a FrameworkElement. Setting the attached
 * property wires one shared MouseUp handler. That handler looks up the element's current command
 * when the event fires and passes it a null parameter through TryExecute.
 */
using System.Windows;
using System.Windows.Input;
using CymeNia.Common.Extensions;

namespace CymeNia.Wpf.Infrastructure
{
    public static class FrameworkElementHelper
    {
        public static readonly DependencyProperty MouseUpCommandProperty =
            DependencyProperty.RegisterAttached(
                "MouseUpCommand",
                typeof(ICommand),
                typeof(FrameworkElementHelper),
                new FrameworkPropertyMetadata(MouseUpCommandOnChanged));

        public static void SetMouseUpCommand(FrameworkElement element, ICommand value)
        {
            element.SetValue(MouseUpCommandProperty, value);
        }

        public static ICommand GetMouseUpCommand(FrameworkElement element)
        {
            return (ICommand)element.GetValue(MouseUpCommandProperty);
        }

        private static void MouseUpCommandOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;

            // Unsubscribing for a non-null old value and subscribing for a non-null new value
            // leaves exactly one handler when one command replaces another, and none once the
            // command is cleared.
            if (e.OldValue != null)
            {
                element.MouseUp -= ElementOnMouseUp;
            }

            if (e.NewValue != null)
            {
                element.MouseUp += ElementOnMouseUp;
            }
        }

        private static void ElementOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            GetMouseUpCommand((FrameworkElement)sender).TryExecute(null);
        }
    }
}

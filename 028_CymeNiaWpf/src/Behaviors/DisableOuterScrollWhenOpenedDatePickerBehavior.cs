namespace CymeNia.Wpf.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// Provides a Behavior to stop the mouse wheel from scrolling the outer content while the DatePicker drop down is open.
    /// </summary>
    public class DisableOuterScrollWhenOpenedDatePickerBehavior : Behavior<DatePicker>
    {
        /// <inheritdoc />
        protected override void OnAttached()
        {
            base.OnAttached();

            // PreviewMouseWheel tunnels before MouseWheel bubbles, so the wheel can be stopped
            // before any outer ScrollViewer sees it.
            AssociatedObject.PreviewMouseWheel += AssociatedObjectOnPreviewMouseWheel;
        }

        /// <inheritdoc />
        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewMouseWheel -= AssociatedObjectOnPreviewMouseWheel;
        }

        private void AssociatedObjectOnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // With the drop-down closed the event is left alone, so the page scrolls normally.
            if (AssociatedObject.IsDropDownOpen)
            {
                e.Handled = true;
            }
        }
    }
}

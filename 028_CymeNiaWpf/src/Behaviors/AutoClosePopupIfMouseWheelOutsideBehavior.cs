/*
 * Closes the attached popup whenever the mouse wheel turns over anything outside it. The handler
 * listens to the main window's preview wheel event and climbs up from the event's original source,
 * using logical parents and falling back to visual parents. If that climb never reaches the popup,
 * it sets IsOpen to false.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class AutoClosePopupIfMouseWheelOutsideBehavior : Behavior<Popup>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            Application.Current.MainWindow.PreviewMouseWheel += MainWindowOnPreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            Application.Current.MainWindow.PreviewMouseWheel -= MainWindowOnPreviewMouseWheel;
        }

        private void MainWindowOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            DependencyObject parent = GetParent((DependencyObject) e.OriginalSource);
            // The loop stops at the popup or at the root, so a null result means the wheel turned
            // outside the popup.
            while (parent != null && parent != AssociatedObject)
            {
                parent = GetParent(parent);
            }

            if (parent != AssociatedObject)
            {
                AssociatedObject.IsOpen = false;
            }
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            return LogicalTreeHelper.GetParent(child) ?? VisualTreeHelper.GetParent(child);
        }
    }
}

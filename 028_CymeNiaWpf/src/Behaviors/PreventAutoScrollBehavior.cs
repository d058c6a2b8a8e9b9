/*
 * Cancels bring-into-view requests on the nearest enclosing ListBoxItem, so the list does not
 * scroll on its own toward that item. The exception is while an up or down arrow or a page key is
 * held, so keyboard navigation still scrolls.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CymeNia.Wpf.Infrastructure;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class PreventAutoScrollBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Key.Next and Key.Prior are Page Down and Page Up.
        /// </summary>
        private readonly Key[] _notPreventingKeys = {
            Key.Down, Key.Up, Key.Next, Key.Prior
        };
        protected override void OnAttached()
        {
            base.OnAttached();

            // The handler goes on the enclosing ListBoxItem, not on the associated element, so it
            // catches requests raised for the whole item.
            AssociatedObject
                .FindParentByType<ListBoxItem>()
                .RequestBringIntoView += OnRequestBringIntoView;
        }

        private void OnRequestBringIntoView(object o, RequestBringIntoViewEventArgs e)
        {
            if (_notPreventingKeys.Any(Keyboard.IsKeyDown))
            {
                return;
            }

            // Marking the request handled is what cancels the scroll.
            e.Handled = true;
        }
    }
}

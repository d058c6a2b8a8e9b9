/*
 * Scrolls a ListBox so that newly added items come into view, by listening to change notifications
 * from its Items collection. The handler is attached and detached together with the behavior.
 */
using System.Collections.Specialized;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
namespace CymeNia.Wpf.Behaviors
{
    public sealed class AutoScrollListBoxToLastAddedItemBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged += AssociatedObjectOnCollectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged -= AssociatedObjectOnCollectionChanged;
        }

        private void AssociatedObjectOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first item of an Add notification is scrolled to. Other actions such as
                // Remove or Reset leave the scroll position alone.
                AssociatedObject.ScrollIntoView(e.NewItems[0]);
            }
        }
    }
}

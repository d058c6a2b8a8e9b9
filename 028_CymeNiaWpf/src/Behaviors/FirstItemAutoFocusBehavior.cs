/*
 * Selects the first item of a Selector and focuses its container once the control loads. If there
 * are no items, or the container is not generated yet, it retries on each status change of the
 * item container generator and unsubscribes after the first success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class FirstItemAutoFocusBehavior : Behavior<Selector>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // The count check comes first so that SetFocusToFirstElement never indexes an empty
            // Items collection.
            if (AssociatedObject.Items.Count == 0 || !SetFocusToFirstElement())
            {
                AssociatedObject.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorOnStatusChanged;
            }
        }

        private void ItemContainerGeneratorOnStatusChanged(object sender, EventArgs itemsChangedEventArgs)
        {
            if (AssociatedObject.Items.Count == 0)
            {
                return;
            }

            if (SetFocusToFirstElement())
            {
                AssociatedObject.ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorOnStatusChanged;
                return;
            }
        }

        private bool SetFocusToFirstElement()
        {
            var firstItem = AssociatedObject.Items[0];
            // Selection is set before the container lookup, so the first item stays selected even
            // when false is returned.
            AssociatedObject.SelectedItem = firstItem;
            var firstItemContainer = (UIElement)AssociatedObject.ItemContainerGenerator.ContainerFromItem(firstItem);
            // Null means the container is not generated yet, and false makes callers keep waiting.
            if (firstItemContainer == null)
            {
                return false;
            }

            firstItemContainer.Focus();
            return true;
        }
    }
}

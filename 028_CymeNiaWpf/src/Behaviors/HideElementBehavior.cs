/*
 * Base for behaviors that collapse an element once it has loaded, with the decision fixed by the
 * subclass through the constructor argument. When the argument is false, no handler is attached
 * and visibility is never touched. When it is true, every Loaded event while attached sets
 * Visibility to Collapsed.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public abstract class HideElementBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Fixed at construction, so attach and detach read the same value and the unsubscribe
        /// always matches the subscribe.
        /// </summary>
        private readonly bool _shouldHideElement;

        protected HideElementBehavior(bool shouldHideElement)
        {
            _shouldHideElement = shouldHideElement;
        }

        protected override void OnAttached()
        {
            if (_shouldHideElement)
            {
                AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            }
        }

        protected override void OnDetaching()
        {
            if (_shouldHideElement)
            {
                AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            }
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // Collapsed also removes the element from layout, unlike Hidden.
            AssociatedObject.Visibility = Visibility.Collapsed;
        }
    }
}

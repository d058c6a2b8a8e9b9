/*
 * Mirrors an element's IsEnabled into its Visibility: enabled shows the element and disabled
 * collapses it.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class HideElementIfDisabledBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            AssociatedObject.IsEnabledChanged += AssociatedObjectOnIsEnabledChanged;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.IsEnabledChanged -= AssociatedObjectOnIsEnabledChanged;

            base.OnDetaching();
        }

        /// <summary>
        /// Runs only on changes, so an element already disabled when the behavior attaches stays
        /// visible until IsEnabled next changes.
        /// </summary>
        private void AssociatedObjectOnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var newIsEnabledValue = (bool) e.NewValue;
            AssociatedObject.Visibility = newIsEnabledValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

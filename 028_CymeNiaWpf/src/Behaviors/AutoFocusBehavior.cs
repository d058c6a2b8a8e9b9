/*
 * Moves keyboard focus when the element it is attached to finishes loading. Descendants opt in by
 * setting the attached FocusOrder property. The Loaded handler picks the visible opted-in
 * descendant with the smallest FocusOrder, or focuses the attached element itself when none
 * qualifies. The handler is hooked in OnAttached and unhooked in OnDetaching.
 */
using System.Linq;
using System.Windows;
using CymeNia.Wpf.Infrastructure;
using Microsoft.Xaml.Behaviors;
namespace CymeNia.Wpf.Behaviors
{
    // ReSharper disable once InconsistentNaming
    public sealed class AutoFocusBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// This is FocusOrder's default, so elements that never set it are skipped. Setting -1
        /// explicitly also excludes an element.
        /// </summary>
        private const int InvalidFocusOrder = -1;

        public static readonly DependencyProperty FocusOrderProperty =
            DependencyProperty.RegisterAttached("FocusOrder", typeof(int), typeof(AutoFocusBehavior), new PropertyMetadata(InvalidFocusOrder));

        public static int GetFocusOrder(DependencyObject dependencyObject)
        {
            return (int)dependencyObject.GetValue(FocusOrderProperty);
        }

        public static void SetFocusOrder(DependencyObject dependencyObject, int focusOrder)
        {
            dependencyObject.SetValue(FocusOrderProperty, focusOrder);
        }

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
            // With orders 2 and 0, the 0 element wins. Any other negative value, such as -5, sorts
            // ahead of 0. OrderBy is stable, so ties keep the order FindChildren returns.
            var element = XamlTreeHelper.FindChildren(AssociatedObject, child => child is FrameworkElement && GetFocusOrder(child) != InvalidFocusOrder)
                .OfType<FrameworkElement>()
                .Where(fe => fe.IsVisible)
                .OrderBy(GetFocusOrder)
                .FirstOrDefault();

            if (element != null)
            {
                element.Focus();
            }
            else
            {
                // This fallback also runs when every opted-in descendant is hidden.
                AssociatedObject.Focus();
            }
        }
    }
}

/*
 * Base for behaviors that, on tablet devices, show the virtual keyboard while an element has focus
 * and hide it after the element loses focus, gated by the subclass's ShouldShowVirtualKeyboard.
 * Gaining focus shows the keyboard and subscribes mouse-up and touch-up handlers that show it
 * again on later taps. Losing focus removes those handlers and schedules a delayed hide. One
 * static flag, shared by all instances, lets a show during that delay cancel the pending hide, so
 * moving focus between two such elements keeps the keyboard up.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CymeNia.Common.SystemUtilities;
using CymeNia.Wpf.Infrastructure;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public abstract class ShowVirtualKeyboardOnFocusedBaseBehavior : Behavior<FrameworkElement>
    {
        // This delay fill prevent keyboard flickering e.g. when user is typing or moving inside keyboard area
        private const int HideKeyboardDelay = 300;

        private static readonly bool IsTabletDevice;
        private static readonly IVirtualKeyboard VirtualKeyboard;

        /// <summary>
        /// Cleared when a hide is scheduled and set by any show; the pending hide checks it after
        /// its delay.
        /// </summary>
        private static bool _isKeyboardHidingCancellationRequested;

        /// <summary>
        /// Read on both focus gain and focus loss, which decides whether the tap handlers are added
        /// and removed.
        /// </summary>
        protected abstract bool ShouldShowVirtualKeyboard { get; }

        static ShowVirtualKeyboardOnFocusedBaseBehavior()
        {
            IsTabletDevice = EnvironmentInfoServiceContext.Current.IsTabletDevice;
            VirtualKeyboard = VirtualKeyboardContext.Current;
        }

        protected override void OnAttached()
        {
            if (IsTabletDevice)
            {
                AssociatedObject.GotFocus += FrameworkElementOnGotFocus;
                AssociatedObject.LostFocus += FrameworkElementOnLostFocus;
                AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            }
        }

        protected override void OnDetaching()
        {
            if (IsTabletDevice)
            {
                AssociatedObject.GotFocus -= FrameworkElementOnGotFocus;
                AssociatedObject.LostFocus -= FrameworkElementOnLostFocus;
                AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            }
        }

        private void FrameworkElementOnGotFocus(object sender, RoutedEventArgs e)
        {
            OnAssociatedObjectFocused();
        }

        private void FrameworkElementOnLostFocus(object sender, RoutedEventArgs e)
        {
            OnAssociatedObjectLostFocus();
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs once; it covers an element that already has focus when it loads, since its
            // GotFocus has already passed.
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;

            if (AssociatedObject.IsFocused)
            {
                OnAssociatedObjectFocused();
            }
        }

        private void OnAssociatedObjectFocused()
        {
            if (ShouldShowVirtualKeyboard)
            {
                ShowVirtualKeyboard();

                // While focused, a tap on the element shows the keyboard again.
                AssociatedObject.PreviewMouseUp += FrameworkElementOnPreviewMouseUp;
                AssociatedObject.PreviewTouchUp += FrameworkElementOnPreviewTouchUp;
            }
        }

        private void OnAssociatedObjectLostFocus()
        {
            if (ShouldShowVirtualKeyboard)
            {
                HideVirtualKeyboard();
                AssociatedObject.PreviewMouseUp -= FrameworkElementOnPreviewMouseUp;
                AssociatedObject.PreviewTouchUp -= FrameworkElementOnPreviewTouchUp;
            }
        }

        private void FrameworkElementOnPreviewMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            ShowVirtualKeyboard();
        }

        private void FrameworkElementOnPreviewTouchUp(object sender, TouchEventArgs touchEventArgs)
        {
            ShowVirtualKeyboard();
        }

        private void ShowVirtualKeyboard()
        {
            var parentWindow = AssociatedObject.FindParentByType<Window>();

            if (parentWindow != null)
            {
                // Set only when a window is found, so only an actual show cancels a pending hide.
                _isKeyboardHidingCancellationRequested = true;
                VirtualKeyboard.Show(parentWindow);
            }
        }

        /// <summary>
        /// Async void, so the caller does not wait. Example: focus is lost at 0 ms and another
        /// element shows the keyboard at 100 ms, so at 300 ms the flag is true and the hide is
        /// skipped.
        /// </summary>
        private static async void HideVirtualKeyboard()
        {
            // Reset before waiting, so only a show after this point can cancel this hide.
            _isKeyboardHidingCancellationRequested = false;

            await Task.Delay(HideKeyboardDelay);

            if (_isKeyboardHidingCancellationRequested)
            {
                return;
            }

            VirtualKeyboard.Hide();
        }
    }
}

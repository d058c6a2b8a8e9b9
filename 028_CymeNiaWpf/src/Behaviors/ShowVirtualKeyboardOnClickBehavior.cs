/*
 * On tablet devices, clicking the associated button shows the virtual keyboard over the button's
 * window. If TextElement is set, the click also focuses it and hides the keyboard when it loses
 * focus. The tablet check and the keyboard are read once per type in the static constructor, and
 * off tablets no click handler is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CymeNia.Common.SystemUtilities;
using CymeNia.Wpf.Infrastructure;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class ShowVirtualKeyboardOnClickBehavior : Behavior<ButtonBase>
    {
        /// <summary>
        /// Static, so every instance sees the value read when the type was first used.
        /// </summary>
        private static readonly bool IsTabletDevice;
        private static readonly IVirtualKeyboard VirtualKeyboard;

        public static readonly DependencyProperty TextElementProperty = DependencyProperty.Register(
            nameof(TextElement),
            typeof(UIElement),
            typeof(ShowVirtualKeyboardOnClickBehavior),
            new FrameworkPropertyMetadata());

        public UIElement TextElement
        {
            get { return (UIElement)GetValue(TextElementProperty); }
            set { SetValue(TextElementProperty, value); }
        }

        static ShowVirtualKeyboardOnClickBehavior()
        {
            IsTabletDevice = EnvironmentInfoServiceContext.Current.IsTabletDevice;
            VirtualKeyboard = VirtualKeyboardContext.Current;
        }

        protected override void OnAttached()
        {
            if (IsTabletDevice)
            {
                AssociatedObject.Click += ButtonBaseOnClick;
            }
        }

        protected override void OnDetaching()
        {
            if (IsTabletDevice)
            {
                AssociatedObject.Click -= ButtonBaseOnClick;
            }
        }

        private void ButtonBaseOnClick(object sender, RoutedEventArgs e)
        {
            ShowVirtualKeyboard();
            // Focus still moves to TextElement even when no window was found and the keyboard
            // stayed hidden.
            if (TextElement != null)
            {
                TextElement.Focus();
                // Subscribed per click; the handler removes itself when it runs.
                TextElement.LostFocus += FocusingElementOnLostFocus;
            }
        }

        private void ShowVirtualKeyboard()
        {
            var parentWindow = AssociatedObject.FindParentByType<Window>();

            if (parentWindow != null)
            {
                VirtualKeyboard.Show(parentWindow);
            }
        }

        private void FocusingElementOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing first ties each hide to the click that subscribed it.
            TextElement.LostFocus -= FocusingElementOnLostFocus;

            VirtualKeyboard.Hide();
        }
    }
}

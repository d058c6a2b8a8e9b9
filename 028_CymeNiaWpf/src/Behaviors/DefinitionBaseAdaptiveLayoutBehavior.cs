/*
 * Switches the Style of a grid row or column definition among three bindable styles, based on the
 * main window's size, and rechecks it whenever the window is resized. The largest tier whose width
 * and height thresholds are both met and whose style is set wins; otherwise the small style
 * applies. While the virtual keyboard is showing, size changes are ignored, and once it hides the
 * style is recomputed from the window's current render size.
 */
using System.Windows;
using System.Windows.Controls;
using CymeNia.Common.SystemUtilities;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class DefinitionBaseAdaptiveLayoutBehavior : Behavior<DefinitionBase>
    {
        /// <summary>
        /// Minimum sizes for each tier; a window must reach both the width and the height to
        /// qualify.
        /// </summary>
        private static Size _largeScreenSize = new Size(1600, 900);
        private static Size _mediumScreenSize = new Size(1366, 768);

        /// <summary>
        /// Set by the keyboard's Showing event and cleared by Hidden; while it is true, UpdateStyle
        /// does nothing.
        /// </summary>
        private bool _isVirtualKeyboardShown;

        public static readonly DependencyProperty SmallScreenStyleProperty = DependencyProperty.Register(
            nameof(SmallScreenStyle),
            typeof(Style),
            typeof(DefinitionBaseAdaptiveLayoutBehavior),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty MediumScreenStyleProperty = DependencyProperty.Register(
            nameof(MediumScreenStyle),
            typeof(Style),
            typeof(DefinitionBaseAdaptiveLayoutBehavior),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty LargeScreenStyleProperty = DependencyProperty.Register(
            nameof(LargeScreenStyle),
            typeof(Style),
            typeof(DefinitionBaseAdaptiveLayoutBehavior),
            new FrameworkPropertyMetadata());

        public Style SmallScreenStyle
        {
            get { return (Style)GetValue(SmallScreenStyleProperty); }
            set { SetValue(SmallScreenStyleProperty, value); }
        }

        public Style MediumScreenStyle
        {
            get { return (Style)GetValue(MediumScreenStyleProperty); }
            set { SetValue(MediumScreenStyleProperty, value); }
        }

        public Style LargeScreenStyle
        {
            get { return (Style)GetValue(LargeScreenStyleProperty); }
            set { SetValue(LargeScreenStyleProperty, value); }
        }

        protected override void OnAttached()
        {
            // Application.Current.MainWindow must already exist here, since it is used directly.
            Application.Current.MainWindow.SizeChanged += MainWindowOnSizeChanged;
            VirtualKeyboardContext.Current.Showing += VirtualKeyboardOnShowing;
            VirtualKeyboardContext.Current.Hidden += VirtualKeyboardOnHidden;

            // Applies a style at once instead of waiting for the first resize.
            UpdateStyleWithCurrentSize();

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            Application.Current.MainWindow.SizeChanged -= MainWindowOnSizeChanged;
            VirtualKeyboardContext.Current.Showing -= VirtualKeyboardOnShowing;
            VirtualKeyboardContext.Current.Hidden -= VirtualKeyboardOnHidden;

            base.OnDetaching();
        }

        private void MainWindowOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateStyle(e.NewSize);
        }

        private void UpdateStyleWithCurrentSize()
        {
            var mainWindow = Application.Current.MainWindow;
            var currentSize = mainWindow.RenderSize;
            UpdateStyle(currentSize);
        }

        private void UpdateStyle(Size newSize)
        {
            if (_isVirtualKeyboardShown)
            {
                return;
            }

            // Example: 1920x800 fails the large tier because 800 is below 900, but meets the
            // medium tier at 1366x768 or more. A null LargeScreenStyle also falls through to
            // medium.
            if (newSize.Width >= _largeScreenSize.Width && newSize.Height >= _largeScreenSize.Height && LargeScreenStyle != null)
            {
                // Comparing first avoids assigning the same style again, which would make WPF
                // apply it a second time.
                if (AssociatedObject.Style != LargeScreenStyle)
                {
                    AssociatedObject.Style = LargeScreenStyle;
                }
                return;
            }

            if (newSize.Width >= _mediumScreenSize.Width && newSize.Height >= _mediumScreenSize.Height && MediumScreenStyle != null)
            {
                if (AssociatedObject.Style != MediumScreenStyle)
                {
                    AssociatedObject.Style = MediumScreenStyle;
                }
                return;
            }

            // Reached for any size below medium, such as 1280x720, or when the matching larger
            // style is unset. A null SmallScreenStyle leaves the current style as it is.
            if (AssociatedObject.Style != SmallScreenStyle && SmallScreenStyle != null)
            {
                AssociatedObject.Style = SmallScreenStyle;
            }
        }

        private void VirtualKeyboardOnShowing(object sender, System.EventArgs e)
        {
            // Only records the state, so resizes that happen while the keyboard is up leave the
            // style unchanged.
            _isVirtualKeyboardShown = true;
        }

        private void VirtualKeyboardOnHidden(object sender, System.EventArgs e)
        {
            // The flag must be cleared before recomputing, or UpdateStyle would return
            // immediately.
            _isVirtualKeyboardShown = false;
            UpdateStyleWithCurrentSize();
        }
    }
}

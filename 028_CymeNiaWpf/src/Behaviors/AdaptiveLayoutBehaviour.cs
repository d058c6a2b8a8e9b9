/*
 * Switches the attached element's Style among three supplied styles according to the main window's
 * size, and pauses the switching while an on-screen keyboard is shown. Attaching subscribes to the
 * window's SizeChanged event and the keyboard's Showing and Hidden events, then applies a style
 * straight away from the current size; detaching removes the same handlers. Every path ends in
 * UpdateStyle, which picks the largest tier whose width and height thresholds are both met and
 * whose style is set. The keyboard flag is the shared state: while it is set, size changes are
 * ignored, and hiding the keyboard clears it and re-evaluates the size.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Wpf.Behaviors
{
    public class AdaptiveLayoutBehaviour : Behavior<FrameworkElement>
    {
        #region Style Properties

        public static readonly DependencyProperty SmallScreenStyleProperty =
            DependencyProperty.Register(nameof(SmallScreenStyle), typeof(Style), typeof(AdaptiveLayoutBehaviour),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty MediumScreenStyleProperty =
            DependencyProperty.Register(nameof(MediumScreenStyle), typeof(Style), typeof(AdaptiveLayoutBehaviour),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty LargeScreenStyleProperty
            = DependencyProperty.Register(nameof(LargeScreenStyle), typeof(Style), typeof(AdaptiveLayoutBehaviour),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Width and height must both be at least these values for the large tier; being static,
        /// the thresholds are shared by every instance.
        /// </summary>
        private static Size _largeScreenSize = new Size(1600, 900);

        private static Size _mediumScreenSize = new Size(1366, 768);

        /// <summary>
        /// True between the keyboard's Showing and Hidden events; while true, UpdateStyle returns
        /// at once and window resizes leave the style unchanged.
        /// </summary>
        private bool _isVirtualKeyboardShown;

        #endregion

        #region Public properties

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
        #endregion

        protected override void OnAttached()
        {
            Application.Current.MainWindow.SizeChanged += MainWindowOnSizeChanged;
            VirtualKeyboardContext.Current.Showing += VirtualKeyboardOnShowing;
            VirtualKeyboardContext.Current.Hidden += VirtualKeyboardOnHidden;
            // Picks a style from the window's current RenderSize, so the element is styled before
            // any resize happens.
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

        #region Events and Methods

        private void MainWindowOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateStyle(e.NewSize);
        }

        private void UpdateStyleWithCurrentSize()
        {
            Size size = Application.Current.MainWindow.RenderSize;
            UpdateStyle(size);
        }

        private void UpdateStyle(Size newSize)
        {
            if (_isVirtualKeyboardShown)
            {
                return;
            }

            // Example: 1920x1080 meets both large thresholds and gets LargeScreenStyle; 1600x768
            // fails the large height of 900 but meets 1366x768 and gets MediumScreenStyle;
            // 1280x1024 fails the medium width and falls to the small tier. A tier whose style is
            // null is skipped, so the next smaller tier is tried.
            if (newSize.Width >= _largeScreenSize.Width && newSize.Height >= _largeScreenSize.Height &&
                LargeScreenStyle != null)
            {
                if (AssociatedObject.Style != LargeScreenStyle)
                {
                    AssociatedObject.Style = LargeScreenStyle;
                }
            }
            else if (newSize.Width >= _mediumScreenSize.Width && newSize.Height >= _mediumScreenSize.Height &&
                     MediumScreenStyle != null)
            {
                if (AssociatedObject.Style != MediumScreenStyle)
                {
                    AssociatedObject.Style = MediumScreenStyle;
                }
            }
            else if (AssociatedObject.Style != SmallScreenStyle && SmallScreenStyle != null)
            {
                AssociatedObject.Style = SmallScreenStyle;
            }
        }

        private void VirtualKeyboardOnShowing(object sender, EventArgs e)
        {
            _isVirtualKeyboardShown = true;
        }

        private void VirtualKeyboardOnHidden(object sender, EventArgs e)
        {
            _isVirtualKeyboardShown = false;
            // Size changes that arrived while the keyboard was shown were dropped, so the current
            // size is checked again now.
            UpdateStyleWithCurrentSize();
        }

        #endregion
    }
}

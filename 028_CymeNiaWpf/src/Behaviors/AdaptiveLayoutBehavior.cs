/*
 * Switches the style of the element it is attached to among three optional styles, based on the
 * size of the application's main window rather than the element's own size. The window's
 * SizeChanged event and the RenderSize read on attach both feed UpdateStyle. UpdateStyle picks the
 * largest tier whose width and height thresholds are both met and which has a style set. While the
 * shared virtual keyboard context reports the keyboard as showing, resizes are ignored. When the
 * keyboard hides, the style is recomputed from the window's current size, which catches up on any
 * resizes missed in between.
 */
using System;
using System.Windows;
using CymeNia.Common.SystemUtilities;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class AdaptiveLayoutBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty SmallScreenStyleProperty =
            DependencyProperty.Register(
                nameof(SmallScreenStyle),
                typeof(Style),
                typeof(AdaptiveLayoutBehavior),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty MediumScreenStyleProperty =
            DependencyProperty.Register(
                nameof(MediumScreenStyle),
                typeof(Style),
                typeof(AdaptiveLayoutBehavior),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty LargeScreenStyleProperty =
            DependencyProperty.Register(
                nameof(LargeScreenStyle),
                typeof(Style),
                typeof(AdaptiveLayoutBehavior),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Both dimensions must reach a tier's size: a 1700x800 window meets the large width but
        /// not the large height, so it is checked against the medium tier instead.
        /// </summary>
        private static readonly Size LargeScreenSize = new Size(1600, 900);
        private static readonly Size MediumScreenSize = new Size(1366, 768);

        /// <summary>
        /// Set by the keyboard Showing event and cleared by Hidden. While it is true, UpdateStyle
        /// returns without touching the style, so a window squeezed by the keyboard keeps its
        /// current layout.
        /// </summary>
        private bool _isVirtualKeyboardShown;

        public Style SmallScreenStyle
        {
            get => (Style) this.GetValue(SmallScreenStyleProperty);
            set => this.SetValue(SmallScreenStyleProperty, value);
        }

        public Style MediumScreenStyle
        {
            get => (Style) this.GetValue(MediumScreenStyleProperty);
            set => this.SetValue(MediumScreenStyleProperty, value);
        }

        public Style LargeScreenStyle
        {
            get => (Style) this.GetValue(LargeScreenStyleProperty);
            set => this.SetValue(LargeScreenStyleProperty, value);
        }

        protected override void OnAttached()
        {
            // Subscribes to the main window and the shared keyboard context. OnDetaching must
            // remove these same handlers, because these long-lived sources would otherwise keep
            // calling into a detached behavior.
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
            Size windowSize = Application.Current.MainWindow.RenderSize;
            UpdateStyle(windowSize);
        }

        private void UpdateStyle(Size newSize)
        {
            if (_isVirtualKeyboardShown)
            {
                return;
            }

            // A tier with no style set is skipped, so with LargeScreenStyle null a 1920x1080
            // window falls through to the medium check.
            if (newSize.Width >= LargeScreenSize.Width && newSize.Height >= LargeScreenSize.Height && LargeScreenStyle != null)
            {
                if (AssociatedObject.Style != LargeScreenStyle)
                {
                    AssociatedObject.Style = LargeScreenStyle;
                }

                return;
            }

            if (newSize.Width >= MediumScreenSize.Width && newSize.Height >= MediumScreenSize.Height && MediumScreenStyle != null)
            {
                if (AssociatedObject.Style != MediumScreenStyle)
                {
                    AssociatedObject.Style = MediumScreenStyle;
                }

                return;
            }

            // Reached when the window is under 1366x768 in either dimension, or when the larger
            // tiers have no style. If SmallScreenStyle is null, the element keeps whatever style
            // it already had.
            if (AssociatedObject.Style != SmallScreenStyle && SmallScreenStyle != null)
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

            UpdateStyleWithCurrentSize();
        }
    }
}

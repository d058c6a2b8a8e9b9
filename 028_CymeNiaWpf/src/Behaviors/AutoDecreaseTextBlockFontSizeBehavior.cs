/*
 * Shrinks a TextBlock's font size until its text fits on one line within a maximum width. On load,
 * and then on every Text change reported by the watcher, it starts from MaxFontSize. It measures
 * and arranges the block at each size and steps down by Step until ActualWidth no longer exceeds
 * the limit. The limit is the block's own MaxWidth or the nearest finite MaxWidth among its
 * logical FrameworkElement parents.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CymeNia.Wpf.Infrastructure;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class AutoDecreaseTextBlockFontSizeBehavior : Behavior<TextBlock>
    {
        public static readonly DependencyProperty MaxFontSizeProperty = DependencyProperty.Register(
            "MaxFontSize", typeof (double), typeof (AutoDecreaseTextBlockFontSizeBehavior));

        public static readonly DependencyProperty StepProperty = DependencyProperty.Register(
            "Step", typeof (double), typeof (AutoDecreaseTextBlockFontSizeBehavior), new PropertyMetadata(DefaultStep));

        /// <summary>
        /// Default decrement of one per attempt when Step is not set in markup.
        /// </summary>
        private const double DefaultStep = 1d;

        /// <summary>
        /// Created in the Loaded handler, so Text changes are only tracked after load; each Loaded
        /// event creates and subscribes a new watcher.
        /// </summary>
        private DependencyPropertyValueWatcher _textPropertyWatcher;

        [TypeConverter(typeof (FontSizeConverter))]
        public double MaxFontSize
        {
            private get { return (double) GetValue(MaxFontSizeProperty); }
            set { SetValue(MaxFontSizeProperty, value); }
        }

        [TypeConverter(typeof (FontSizeConverter))]
        public double Step
        {
            private get { return (double) GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            SetMaxAvailableFontSize();
            _textPropertyWatcher = new DependencyPropertyValueWatcher(AssociatedObject, TextBlock.TextProperty);
            _textPropertyWatcher.ValueChanged += OnAssociatedObjectTextChanged;

        }

        private void OnAssociatedObjectTextChanged(object sender, EventArgs e)
        {
            SetMaxAvailableFontSize();
        }

        private void SetMaxAvailableFontSize()
        {
            // For example, MaxFontSize 20 with Step 2 tries 20, 18, 16 and so on, and stops at the
            // first size whose arranged width fits. That size stays applied, because the decrement
            // happens after it is set.
            double fontSize = MaxFontSize;
            double maxWidth = GetMaxWidth();

            do
            {
                // Throws once the next size would be zero or less; for example, MaxFontSize 3 with
                // Step 2 tries 3 and 1, then throws at -1 if size 1 still overflows.
                if (fontSize <= 0)
                {
                    throw new ArgumentException("Not enough space to place text in one line.", "fontSize");
                }

                AssociatedObject.FontSize = fontSize;
                // Measure and Arrange run directly so ActualWidth reflects the new font size
                // inside this loop, without waiting for the next layout pass.
                AssociatedObject.Measure(new Size(maxWidth, AssociatedObject.ActualHeight));
                AssociatedObject.Arrange(new Rect(new Size(maxWidth, AssociatedObject.ActualHeight)));

                fontSize -= Step;
            } while (AssociatedObject.ActualWidth > maxWidth);
        }

        private double GetMaxWidth()
        {
            if (!double.IsInfinity(AssociatedObject.MaxWidth))
            {
                return AssociatedObject.MaxWidth;
            }

            // Walks the logical Parent chain; a parent that is not a FrameworkElement ends the
            // walk and leads to the exception below.
            var parent = AssociatedObject.Parent as FrameworkElement;
            while (parent != null)
            {
                if (!double.IsInfinity(parent.MaxWidth))
                {
                    return parent.MaxWidth;
                }
                parent = parent.Parent as FrameworkElement;
            }

            throw new ArgumentException("Couldn't define MaxWidth of AssociatedObject", "MaxWidth");
        }


    }
}

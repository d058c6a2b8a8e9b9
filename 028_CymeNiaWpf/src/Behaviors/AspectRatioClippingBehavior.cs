/*
 * Clips the attached element to a rectangle that ImageCropper.GetVisibleRect computes from the
 * element's actual size and the given aspect ratio. The clip is rebuilt whenever the element
 * resizes or either dependency property changes. IsClipInverted defaults to true; in that case the
 * clip is the element's full bounds minus that rectangle, so only the area outside the rectangle
 * is drawn.
 */
using System.Windows;
using System.Windows.Media;
using CymeNia.Wpf.ImageProcessing;
using Microsoft.Xaml.Behaviors;
using Geometry = System.Windows.Media.Geometry;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class AspectRatioClippingBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// A null ratio hides the element entirely rather than leaving it unclipped.
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty =
            DependencyProperty.Register(
                nameof(AspectRatio),
                typeof(double?),
                typeof(AspectRatioClippingBehavior),
                new FrameworkPropertyMetadata(null, OnAspectRatioClippingBehaviorPropertyChanged));

        public static readonly DependencyProperty IsClipInvertedProperty =
            DependencyProperty.Register(
                nameof(IsClipInverted),
                typeof(bool),
                typeof(AspectRatioClippingBehavior),
                new FrameworkPropertyMetadata(true, OnAspectRatioClippingBehaviorPropertyChanged));

        public double? AspectRatio
        {
            get => (double?)GetValue(AspectRatioProperty);
            set => SetValue(AspectRatioProperty, value);
        }

        public bool IsClipInverted
        {
            get => (bool)GetValue(IsClipInvertedProperty);
            set => SetValue(IsClipInvertedProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SizeChanged += AssociatedObjectOnSizeChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SizeChanged -= AssociatedObjectOnSizeChanged;
            base.OnDetaching();
        }

        private void AssociatedObjectOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            UpdateClip();
        }

        private void UpdateClip()
        {
            // Property-change callbacks can run before the behavior is attached or after it
            // detaches, when there is no element to clip.
            if (AssociatedObject == null)
            {
                return;
            }

            double? aspectRatio = AspectRatio;

            if (aspectRatio == null)
            {
                AssociatedObject.Visibility = Visibility.Collapsed;
                return;
            }

            AssociatedObject.Visibility = Visibility.Visible;

            // ActualWidth and ActualHeight are the laid-out size, so the clip follows the
            // element's rendered bounds rather than any requested Width or Height.
            Size objectSize = new Size(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight);

            Rect rect = ImageCropper.GetVisibleRect(objectSize, aspectRatio.Value);
            Geometry clipGeometry = new RectangleGeometry(rect);

            if (IsClipInverted)
            {
                // Excluding the computed rectangle from a rectangle covering the whole element
                // leaves a frame-shaped geometry. Only the parts of the element outside the
                // computed rectangle remain visible.
                clipGeometry = Geometry.Combine(
                    new RectangleGeometry(new Rect(objectSize)),
                    clipGeometry,
                    GeometryCombineMode.Exclude,
                    Transform.Identity);
            }

            AssociatedObject.Clip = clipGeometry;
        }

        /// <summary>
        /// Shared by both properties, so changing either the ratio or the inversion rebuilds the
        /// clip immediately instead of waiting for the next resize.
        /// </summary>
        private static void OnAspectRatioClippingBehaviorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AspectRatioClippingBehavior) d).UpdateClip();
        }

    }
}

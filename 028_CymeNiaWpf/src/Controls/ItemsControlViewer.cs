/*
 * Wraps an ItemsControl in a templated horizontal scroller with previous and next buttons that
 * scroll by whole items. When an ItemsControl is assigned, its own scrollbars and content
 * scrolling are switched off through ScrollViewer attached properties. OnApplyTemplate fetches the
 * three named parts and wires their events. Each load or scroll change then recomputes the
 * buttons' enabled state from whether the end items are fully visible, and their visibility from
 * the current offset. A click finds the first or last fully visible item container and animates
 * the horizontal offset so the neighbouring item comes fully into view with a small padding.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CymeNia.Wpf.Infrastructure;

namespace CymeNia.Wpf.Controls
{
    [DefaultProperty(nameof(ItemsControl))]
    [ContentProperty(nameof(ItemsControl))]
    [TemplatePart(Name = PreviousElementButtonPartName, Type=typeof(Button))]
    [TemplatePart(Name = NextElementButtonPartName, Type = typeof(Button))]
    [TemplatePart(Name = ScrollViewerPartName, Type = typeof(ScrollViewer))]
    public class ItemsControlViewer : Control
    {
        public static readonly DependencyProperty ItemsControlProperty = DependencyProperty.Register(
            nameof(ItemsControl), typeof(ItemsControl), typeof(ItemsControlViewer),
            new PropertyMetadata(OnItemsControlPropertyChanged));

        public static readonly DependencyProperty PreviousElementButtonStyleProperty = DependencyProperty.Register(
            nameof(PreviousElementButtonStyle), typeof(Style), typeof(ItemsControlViewer));

        public static readonly DependencyProperty NextElementButtonStyleProperty = DependencyProperty.Register(
            nameof(NextElementButtonStyle), typeof(Style), typeof(ItemsControlViewer));

        private const string PreviousElementButtonPartName = "PART_PreviousElementButton";
        private const string NextElementButtonPartName = "PART_NextElementButton";
        private const string ScrollViewerPartName = "PART_ScrollViewer";

        /// <summary>
        /// Extra offset beyond the target item's edge, so a newly revealed item ends up slightly
        /// inside the viewport rather than flush with its edge.
        /// </summary>
        private const double ScrollPadding = 6;
        /// <summary>
        /// Length of each scroll animation in milliseconds.
        /// </summary>
        private const int ScrollAnimationDuration = 200;

        private Button _previousElementButton;
        private Button _nextElementButton;
        private ScrollViewer _scrollViewer;

        public ItemsControl ItemsControl
        {
            get { return (ItemsControl) GetValue(ItemsControlProperty); }
            set { SetValue(ItemsControlProperty, value); }
        }

        public Style PreviousElementButtonStyle
        {
            get { return (Style) GetValue(PreviousElementButtonStyleProperty); }
            set { SetValue(PreviousElementButtonStyleProperty, value); }
        }

        public Style NextElementButtonStyle
        {
            get { return (Style) GetValue(NextElementButtonStyleProperty); }
            set { SetValue(NextElementButtonStyleProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The casts throw if a part has the wrong type, and a missing part leaves null, which
            // fails on the event subscription below; the template must supply all three parts.
            _previousElementButton = (Button) GetTemplateChild(PreviousElementButtonPartName);
            _nextElementButton = (Button) GetTemplateChild(NextElementButtonPartName);
            _scrollViewer = (ScrollViewer) GetTemplateChild(ScrollViewerPartName);

            _previousElementButton.Click += PreviousElementButtonOnClick;
            _nextElementButton.Click += NextElementButtonOnClick;
            _scrollViewer.Loaded += ScrollViewerOnLoaded;
            _scrollViewer.ScrollChanged += ScrollViewerOnScrollChanged;
        }

        private void ScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateButtonAvailability();
        }

        private void ScrollViewerOnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateButtonAvailability();
        }

        private void UpdateButtonAvailability()
        {
            // No container at index 0 means no item containers exist yet or the list is empty, so
            // both buttons are hidden.
            if (ItemsControl.ItemContainerGenerator.ContainerFromIndex(0) == null)
            {
                _previousElementButton.Visibility = _nextElementButton.Visibility = Visibility.Collapsed;
                return;
            }

            // Each button is enabled while the item at its end is not fully visible.
            _previousElementButton.IsEnabled = !CheckIfUiElementFullyVisible(_scrollViewer,
                (UIElement) ItemsControl.ItemContainerGenerator.ContainerFromIndex(0));
            _nextElementButton.IsEnabled = !CheckIfUiElementFullyVisible(_scrollViewer,
                (UIElement) ItemsControl.ItemContainerGenerator.ContainerFromIndex(ItemsControl.Items.Count - 1));

            // Visibility follows the offset: previous shows once scrolled away from 0, and next
            // shows while short of ScrollableWidth. For example, offset 120 with ScrollableWidth
            // 300 shows both. Comparing with double.Epsilon makes these effectively exact tests.
            _previousElementButton.Visibility = Math.Abs(_scrollViewer.HorizontalOffset) > double.Epsilon
                ? Visibility.Visible
                : Visibility.Collapsed;

            _nextElementButton.Visibility = Math.Abs(_scrollViewer.HorizontalOffset - _scrollViewer.ScrollableWidth) >
                                            double.Epsilon
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void PreviousElementButtonOnClick(object sender, RoutedEventArgs e)
        {
            int? firstFullyVisibleItemIndex = null;
            // Scans from the start, so the reference is the leftmost item that fits entirely in
            // the viewport.
            for (var i = 0; i < ItemsControl.Items.Count; i++)
            {
                var uiElement = (UIElement) ItemsControl.ItemContainerGenerator.ContainerFromIndex(i);

                if (CheckIfUiElementFullyVisible(_scrollViewer, uiElement))
                {
                    firstFullyVisibleItemIndex = i;
                    break;
                }
            }

            if (firstFullyVisibleItemIndex != null)
            {
                int previousIndex = firstFullyVisibleItemIndex.Value - 1;
                if (previousIndex >= 0)
                {
                    var previousElement = (FrameworkElement) ItemsControl.ItemContainerGenerator.ContainerFromIndex(previousIndex);
                    // Left edge of the previous item in viewport coordinates; it is negative when
                    // the item is cut off on the left.
                    Point transformedPoint = previousElement.TransformToVisual(_scrollViewer).Transform(new Point(0, 0));

                    // For example, offset 250 with the item starting at -40 gives 250 - 40 - 6 =
                    // 204, which places the item's left edge 6 units inside the viewport.
                    ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset + transformedPoint.X - ScrollPadding);
                }
            }
        }

        private void NextElementButtonOnClick(object sender, RoutedEventArgs e)
        {
            int? lastFullyVisibleItemIndex = null;
            for (var i = ItemsControl.Items.Count - 1; i >= 0; i--)
            {
                var uiElement = (UIElement) ItemsControl.ItemContainerGenerator.ContainerFromIndex(i);

                if (CheckIfUiElementFullyVisible(_scrollViewer, uiElement))
                {
                    lastFullyVisibleItemIndex = i;
                    break;
                }
            }

            if (lastFullyVisibleItemIndex != null)
            {
                int nextIndex = lastFullyVisibleItemIndex.Value + 1;
                if (nextIndex < ItemsControl.Items.Count)
                {
                    var nextElement = (FrameworkElement) ItemsControl.ItemContainerGenerator.ContainerFromIndex(nextIndex);
                    Point transformedPoint =
                        nextElement.TransformToVisual(_scrollViewer).Transform(new Point(0, 0));

                    // Brings the next item's right edge 6 units inside the viewport's right edge.
                    // For example, offset 100 with the item at X 380, width 80, in a 400-wide
                    // viewport gives 100 + 380 + 80 - 400 + 6 = 166.
                    ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset + transformedPoint.X + nextElement.ActualWidth
                                             - _scrollViewer.ViewportWidth + ScrollPadding);
                }
            }
        }

        private static bool CheckIfUiElementFullyVisible(ScrollViewer scrollViewer, UIElement uiElement)
        {
            // Maps the scroll viewer's bounds into the element's coordinates and clips them to the
            // element, so the element counts as fully visible only when nothing is clipped. Sizes
            // are compared exactly, so even fractional clipping counts as not fully visible.
            var area = new Rect(new Point(0, 0), scrollViewer.RenderSize);
            var elementArea = new Rect(new Point(0, 0), uiElement.RenderSize);

            Rect visibleArea = scrollViewer.TransformToVisual(uiElement).TransformBounds(area);
            visibleArea.Intersect(elementArea);

            return visibleArea.Size == uiElement.RenderSize;
        }

        private void ScrollToHorizontalOffset(double offset)
        {
            var doubleAnimation = new DoubleAnimation
            {
                From = _scrollViewer.HorizontalOffset,
                To = offset,
                Duration = new Duration(TimeSpan.FromMilliseconds(ScrollAnimationDuration))
            };

            var storyboard = new Storyboard();
            storyboard.Children.Add(doubleAnimation);
            Storyboard.SetTarget(doubleAnimation, _scrollViewer);
            // Targets ScrollViewerHelper.HorizontalOffsetProperty on the scroll viewer, because
            // ScrollViewer's own HorizontalOffset is read-only and cannot be animated directly.
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(ScrollViewerHelper.HorizontalOffsetProperty));
            storyboard.Begin();
        }

        private static void OnItemsControlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The settings go only on the newly assigned control; a previously assigned one keeps
            // whatever was set on it.
            var itemsControl = (ItemsControl) e.NewValue;

            // With both scrollbars disabled and CanContentScroll false, the inner control does no
            // scrolling of its own and lays items out by physical size, so the outer viewer's
            // offsets and item positions work in pixels.
            itemsControl.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            itemsControl.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            itemsControl.SetValue(ScrollViewer.CanContentScrollProperty, false);
        }
    }
}

/*
 * A panel that lays children into wrapping rows, widening each child to a whole number of equal
 * column cells, and pages vertically by moving a TranslateTransform. Measure sets the cell width
 * to the available width divided by Columns, and arrange depends on it. Arrange gives each row the
 * arrange height divided by Rows and records the largest offset that CanNavigateForward checks.
 * SetVerticalOffset clamps the offset, moves the transform, notifies ScrollOwner and remeasures.
 * Horizontal scrolling and PageUp/PageDown throw InvalidOperationException, and the vertical wheel
 * members do nothing.
 */
using CymeNia.Wpf.Infrastructure;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CymeNia.Wpf.Controls
{
    /// <summary>
    /// Layout per rows where elements get their DesiredSize per row.
    /// Currently scales only vertically
    /// </summary>
    public class UniformWrapPanel : Panel, IScrollInfo
    {
        /// <summary>
        /// Scrolling moves the rendered content through this RenderTransform instead of arranging
        /// children at an offset.
        /// </summary>
        private readonly TranslateTransform _trans = new TranslateTransform();
        /// <summary>
        /// Width follows the available width. Height is the larger of Children.Count × ActualHeight
        /// / 2 and the available height; for example, 10 children and an ActualHeight of 300 give
        /// 1500.
        /// </summary>
        private Size _extent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);
        /// <summary>
        /// Set in MeasureOverride and used by CalculateDesiredSize in both measure and arrange, so
        /// arrange relies on a preceding measure.
        /// </summary>
        private double _cellWidth;

        private Point _offset;
        /// <summary>
        /// Set at the end of each ArrangeOverride; until the first arrange it is 0, so
        /// CanNavigateForward is false.
        /// </summary>
        private double _maximumOffset;

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register(nameof(Columns), typeof(Int32), typeof(UniformWrapPanel),
                new PropertyMetadata(1));
        public int Columns
        {
            get { return (Int32)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register(nameof(Rows), typeof(Int32), typeof(UniformWrapPanel),
                new PropertyMetadata(1)); 

        public int Rows
        {
            get { return (Int32)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        public ScrollViewer ScrollOwner { get; set; }
        public bool CanHorizontallyScroll { get; set; }
        public bool CanVerticallyScroll { get; set; }
        public double HorizontalOffset => _offset.X;
        public double VerticalOffset => _offset.Y;

        public double ExtentHeight => _extent.Height;

        public double ExtentWidth => _extent.Width;

        public double ViewportHeight => _viewport.Height;

        public double ViewportWidth => _viewport.Width;

        public bool CanNavigateForward => VerticalOffset < _maximumOffset;

        public bool CanNavigateBack => VerticalOffset > 0;

        public UniformWrapPanel()
        {
            RenderTransform = this._trans;
            SizeChanged += OnSizeChanged;
        }

        public void LineUp()
        {
            // Steps by the extent height divided by Columns; an extent of 600 with 3 columns moves
            // 200.
            SetVerticalOffset(VerticalOffset - (_extent.Height / Columns));
        }

        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + (_extent.Height / Columns));
        }

        public void LineLeft()
        {
            throw new InvalidOperationException();
        }

        public void LineRight()
        {
            throw new InvalidOperationException();
        }

        public void PageUp()
        {
            throw new InvalidOperationException();
        }

        public void PageDown()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Moves back one panel height. SetVerticalOffset stops the offset at 0 when less than a
        /// page remains.
        /// </summary>
        public void PageLeft()
        {
            if (CanNavigateBack)
            {
                SetVerticalOffset(VerticalOffset - ActualHeight);
            }
        }

        public void PageRight()
        {
            if (CanNavigateForward)
            {
                SetVerticalOffset(VerticalOffset + ActualHeight);
            }
        }

        /// <summary>
        /// Wheel movement is ignored, so only explicit offset changes scroll the panel.
        /// </summary>
        public void MouseWheelUp()
        {
        }

        public void MouseWheelDown()
        {
        }

        public void MouseWheelLeft()
        {
            throw new InvalidOperationException();
        }

        public void MouseWheelRight()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Clamps the offset into 0 to extent minus viewport. With a viewport of 200 and an extent
        /// of 600, 500 becomes 400 and -10 becomes 0. When the viewport is as tall as the extent,
        /// every offset becomes 0.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            if (offset < 0 || _viewport.Height >= _extent.Height)
                offset = 0;
            else if (offset + _viewport.Height >= _extent.Height)
                offset = _extent.Height - _viewport.Height;

            _offset.Y = offset;
            // A negative translation shifts the content up by the offset.
            this._trans.Y = -offset;

            ScrollOwner?.InvalidateScrollInfo();
            InvalidateMeasure();
        }

        public void SetHorizontalOffset(double offset)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Returns an empty rectangle and never scrolls a child into view.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return new Rect();
        }

        /// <summary>
        /// Any change to the children returns the view to the top.
        /// </summary>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            SetVerticalOffset(0);
        }

        /// <summary>
        /// Measures each child with the whole available size. Only the widest row's width is
        /// reported; the returned height stays 0.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            _cellWidth = availableSize.Width/Columns;

            var internalChildren = this.InternalChildren;

            var rowSize = new Size();
            var panelSize = new Size();

            UpdateScrollInfo(availableSize);

            foreach (UIElement child in internalChildren)
            {
                child.Measure(availableSize);
                var desiredSize = CalculateDesiredSize(child.DesiredSize);

                // A child that does not fit in the current row starts a new row holding only that
                // child.
                if (rowSize.Width + desiredSize.Width > availableSize.Width)
                {
                    rowSize = desiredSize;
                }
                else
                {
                    rowSize.Width += desiredSize.Width;
                    panelSize.Width = Math.Max(rowSize.Width, panelSize.Width);
                }

            }

            return panelSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var start = 0;
            var rowSize = new Size();
            var internalChildren = this.InternalChildren;
            var yOffset = 0.0;

            UpdateScrollInfo(arrangeBounds);

            // For example, 400 of height with Rows set to 2 gives rows of 200.
            var rowHeight = arrangeBounds.Height/Rows;
            for (var i = 0; i < internalChildren.Count; i++)
            {
                var desiredSize = CalculateDesiredSize(internalChildren[i].DesiredSize);

                // With cells of 100 in a width of 300, widths 100, 200 and 100 put the first two
                // in one row, since 300 is not greater than 300. The third child starts the next
                // row.
                if (rowSize.Width + desiredSize.Width > arrangeBounds.Width)
                {
                    ArrangeRow(yOffset, rowSize.Height, start, i);
                    yOffset += rowSize.Height;
                    rowSize = new Size(desiredSize.Width, rowHeight);
                    start = i;
                }
                else
                {
                    rowSize.Width += desiredSize.Width;
                    rowSize.Height = rowHeight;
                }
            }

            // Arranges the last row, which the loop never closes.
            if (start < internalChildren.Count)
            {
                ArrangeRow(yOffset, rowHeight, start, internalChildren.Count);
            }

            // The last row ends one row below yOffset, so the largest offset is that less one page;
            // two rows of height 100 with one row per page give 100.
            _maximumOffset = yOffset + rowHeight - arrangeBounds.Height;
            return arrangeBounds;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateScrollInfo(e.NewSize);
        }

        private void ArrangeRow(double yOffset, double rowHeight, int start, int end)
        {
            var internalChildren = this.InternalChildren;
            double xOffset = 0;

            for (var i = start; i < end; i++)
            {
                var child = internalChildren[i];
                var desiredSize = CalculateDesiredSize(child.DesiredSize);
                // Each child is at least one row tall, and taller if it asked for more.
                child.Arrange(new Rect(xOffset, yOffset, desiredSize.Width, Math.Max(rowHeight, desiredSize.Height)));
                xOffset += desiredSize.Width;
            }
        }

        private Size CalculateDesiredSize(Size desiredSize)
        {
            // Rounds up to whole cells and caps at Columns. With cells of 100, a width of 150
            // becomes 200; with 3 columns, 450 becomes 300; a width of 0 stays 0.
            var desiredColumns = (int)Math.Ceiling(desiredSize.Width/_cellWidth);
            desiredSize.Width = desiredColumns > Columns ? Columns*_cellWidth : desiredColumns*_cellWidth;
            return desiredSize;
        }

        private void UpdateScrollInfo(Size availableSize)
        {
            var newExtent = new Size(availableSize.Width, Math.Max((Children.Count*this.ActualHeight/2), availableSize.Height));

            // The owner is told only when the extent or viewport actually changes.
            if (newExtent != _extent)
            {
                _extent = newExtent;
                ScrollOwner?.InvalidateScrollInfo();
            }

            if (availableSize != _viewport)
            {
                _viewport = availableSize;
                ScrollOwner?.InvalidateScrollInfo();
            }
        }
    }
}

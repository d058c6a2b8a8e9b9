namespace CymeNia.Wpf.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Draws progress as two arcs that share one end point. The template must supply all four
    /// parts, and Radius is read only when the template is applied.
    /// </summary>
    [TemplatePart(Name = ProgressArcSegmentName, Type = typeof(ArcSegment))]
    [TemplatePart(Name = ProgressPathFigureName, Type = typeof(PathFigure))]
    [TemplatePart(Name = RemainingArcSegmentName, Type = typeof(ArcSegment))]
    [TemplatePart(Name = RemainingPathFigureName, Type = typeof(PathFigure))]
    public class CircularProgressBar : UserControl
    {
        private const string ProgressArcSegmentName = "PART_ProgressArcSegment";
        private const string ProgressPathFigureName = "PART_ProgressPathFigure";
        private const string RemainingArcSegmentName = "PART_RemainingArcSegment";
        private const string RemainingPathFigureName = "PART_RemainingPathFigure";

        private ArcSegment _progressArcSegment;
        private ArcSegment _remainingArcSegment;
        private bool _isInitialized;

        /// <summary>
        /// Using a DependencyProperty as the backing store for MinimumValue.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register("MinimumValue", typeof(double), typeof(CircularProgressBar), new FrameworkPropertyMetadata(0.0, OnValueChanged));

        /// <summary>
        /// Using a DependencyProperty as the backing store for MaximumValue.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register("MaximumValue", typeof(double), typeof(CircularProgressBar), new FrameworkPropertyMetadata(0.0, OnValueChanged));

        /// <summary>
        /// Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(CircularProgressBar), new FrameworkPropertyMetadata(0.0, OnValueChanged));

        /// <summary>
        /// Using a DependencyProperty as the backing store for Radius.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(CircularProgressBar), new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Using a DependencyProperty as the backing store for StrokeThickness.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(CircularProgressBar), new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        public double MinimumValue
        {
            get => (double)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        /// <summary>
        /// Gets or sets the stroke thickness.
        /// </summary>
        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        static CircularProgressBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircularProgressBar), new FrameworkPropertyMetadata(typeof(CircularProgressBar)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._progressArcSegment = this.GetTemplateChild(ProgressArcSegmentName) as ArcSegment;
            this._remainingArcSegment = this.GetTemplateChild(RemainingArcSegmentName) as ArcSegment;
            var progressPathFigure = this.GetTemplateChild(ProgressPathFigureName) as PathFigure;
            var remainingPathFigure = this.GetTemplateChild(RemainingPathFigureName) as PathFigure;

            // Both figures start at the top centre of a 2R square, so an angle of 0 lies at twelve
            // o'clock and the arcs sweep clockwise.
            remainingPathFigure.StartPoint = progressPathFigure.StartPoint = new Point(this.Radius, 0);
            this._progressArcSegment.Size = this._remainingArcSegment.Size = new Size(this.Radius, this.Radius);

            this._isInitialized = true;

            this.RecalculateCoordinates();
        }

        private static void OnValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((CircularProgressBar)dependencyObject).RecalculateCoordinates();
        }

        private void RecalculateCoordinates()
        {
            if (!this._isInitialized)
            {
                return;
            }

            // The fraction of the range maps onto a full turn. For example, min 0, max 100 and
            // value 25 give π/2, which is the point (2R, R), three o'clock. Equal minimum and
            // maximum divide by zero.
            var angle = 2 * Math.PI * (this.Value - this.MinimumValue) / (this.MaximumValue - this.MinimumValue);
            var x = this.Radius * (1 + Math.Sin(angle));
            var y = this.Radius * (1 - Math.Cos(angle));
            // Past half a turn the progress arc must take the large sweep and the remaining arc
            // the small one, so the two flags are always opposite.
            var isLargeArc = angle > Math.PI;

            // A full or empty turn ends exactly at the start point, where an arc draws nothing, so
            // the end is nudged slightly aside.
            if (this.Value == this.MaximumValue)
            {
                x -= 0.00001;
            }
            else if (this.Value == this.MinimumValue)
            {
                x += 0.00001;
            }

            this._progressArcSegment.IsLargeArc = isLargeArc;
            this._remainingArcSegment.IsLargeArc = !isLargeArc;
            this._progressArcSegment.Point = this._remainingArcSegment.Point = new Point(x, y);
        }
    }
}

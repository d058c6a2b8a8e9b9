namespace CymeNia.Wpf.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// Provides a Behavior to make the DatesRange set on BlackoutDates of the DatePicker.
    /// </summary>
    public class DatePickerDatesRangeBehavior : Behavior<DatePicker>
    {
        /// <summary>
        /// Provides a DependencyProperty to represent the StartDateTime between .
        /// </summary>
        public static readonly DependencyProperty StartDateTimeProperty =
            DependencyProperty.Register(
                nameof(StartDateTime),
                typeof(DateTime),
                typeof(DatePickerDatesRangeBehavior),
                new PropertyMetadata(DatesRangeChanged));

        /// <summary>
        /// Provides a DependencyProperty that contains the EndDateTime between.
        /// </summary>
        public static readonly DependencyProperty EndDateTimeProperty =
            DependencyProperty.Register(
                nameof(EndDateTime),
                typeof(DateTime),
                typeof(DatePickerDatesRangeBehavior),
                new PropertyMetadata(DatesRangeChanged));

        /// <summary>
        /// Provides a DateTime that contains the StartDateTime between.
        /// </summary>
        public DateTime StartDateTime
        {
            get { return (DateTime)GetValue(StartDateTimeProperty); }
            set { SetValue(StartDateTimeProperty, value); }
        }

        /// <summary>
        /// Provides a DateTime that contains the EndDateTime between.
        /// </summary>
        public DateTime EndDateTime
        {
            get { return (DateTime)GetValue(EndDateTimeProperty); }
            set { SetValue(EndDateTimeProperty, value); }
        }

        /// <summary>
        /// Both date properties share this callback, so changing either one rebuilds the whole
        /// blackout list from the current pair.
        /// </summary>
        private static void DatesRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (DatePickerDatesRangeBehavior)d;

            self.UpdateBlackoutDates();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateBlackoutDates();
        }

        private void UpdateBlackoutDates()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // Clearing first stops ranges from an earlier start or end from piling up when a bound
            // moves.
            AssociatedObject.BlackoutDates.Clear();

            // default(DateTime) means no lower bound. Because it equals DateTime.MinValue, this
            // check also keeps AddDays(-1) from going below the minimum.
            if (StartDateTime != default(DateTime))
            {
                // The start day stays selectable. For a start of 10 March, everything up to and
                // including 9 March is blacked out.
                AssociatedObject.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, StartDateTime.AddDays(-1)));
            }

            // default(DateTime) means no upper bound.
            if (EndDateTime != default(DateTime))
            {
                // The end day stays selectable. For an end of 20 March, blackout begins on 21
                // March.
                AssociatedObject.BlackoutDates.Add(new CalendarDateRange(EndDateTime.AddDays(1), DateTime.MaxValue));
            }
        }
    }
}

/*
 * Keeps a DatePicker's blackout dates in line with a single range given by two dependency
 * properties. Attaching the behavior or changing either property calls UpdateBlackoutDates, which
 * replaces every existing blackout range with that one range. A bound left at default(DateTime)
 * leaves the range open on that side.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace CymeNia.Wpf.Behaviors
{
    public class DatePickerBlackoutDatesBehavour : Behavior<DatePicker>
    {
        public static readonly DependencyProperty StartBlackOutDateTimeProperty = DependencyProperty.Register(
            nameof(StartBlackOutDateTime), typeof (DateTime), typeof (DatePickerBlackoutDatesBehavour),
            new PropertyMetadata(BlackOutDateTimeChanged));

        public static readonly DependencyProperty EndBlackOutDateTimeProperty = DependencyProperty.Register(
            nameof(EndBlackOutDateTime), typeof(DateTime), typeof(DatePickerBlackoutDatesBehavour),
            new PropertyMetadata(BlackOutDateTimeChanged));

        public DateTime StartBlackOutDateTime
        {
            get
            {
                return (DateTime)GetValue(StartBlackOutDateTimeProperty);
            }
            set
            {
                SetValue(StartBlackOutDateTimeProperty, value);
            }
        }

        public DateTime EndBlackOutDateTime
        {
            get
            {
                return (DateTime)GetValue(EndBlackOutDateTimeProperty);
            }
            set
            {
                SetValue(EndBlackOutDateTimeProperty, value);
            }
        }

        /// <summary>
        /// d is the behavior whose property changed. A change made before attachment does nothing,
        /// because AssociatedObject is still null; OnAttached applies the values later.
        /// </summary>
        private static void BlackOutDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DatePickerBlackoutDatesBehavour)d).UpdateBlackoutDates();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateBlackoutDates();
        }

        private void UpdateBlackoutDates()
        {
            // With both bounds unset the method returns before clearing, so any blackout dates
            // already on the picker are kept.
            if (AssociatedObject == null || (StartBlackOutDateTime == default(DateTime) && EndBlackOutDateTime == default(DateTime)))
            {
                return;
            }

            // Clear removes every range on the picker, including ones added outside this behavior.
            AssociatedObject.BlackoutDates.Clear();
            // Example: Start unset and End set to day D gives a range from DateTime.MinValue
            // through D, blacking out every date up to D; only Start set blacks out that day
            // onward.
            var startDate = StartBlackOutDateTime != default(DateTime) ? StartBlackOutDateTime : DateTime.MinValue;
            var endDate = EndBlackOutDateTime != default(DateTime) ? EndBlackOutDateTime : DateTime.MaxValue;
            // BlackoutDates.Add throws ArgumentOutOfRangeException when the range contains the
            // picker's SelectedDate.
            AssociatedObject.BlackoutDates.Add(new CalendarDateRange(startDate, endDate));
        }
    }
}

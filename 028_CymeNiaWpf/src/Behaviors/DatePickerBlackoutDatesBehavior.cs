/*
 * Blacks out a single date range on a DatePicker, built from two bindable bounds. Attaching and
 * any change to either bound rebuild the range. An unset bound, meaning default DateTime, is
 * stretched to DateTime.MinValue or DateTime.MaxValue, so setting only the start blacks out every
 * day from that date onward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class DatePickerBlackoutDatesBehavior : Behavior<DatePicker>
    {
        /// <summary>
        /// Both bounds share one change callback, so a change to either one rebuilds the whole
        /// range.
        /// </summary>
        public static readonly DependencyProperty StartBlackOutDateTimeProperty = DependencyProperty.Register(
            nameof(StartBlackOutDateTime),
            typeof(DateTime),
            typeof(DatePickerBlackoutDatesBehavior),
            new PropertyMetadata(BlackOutDateTimeChanged));

        public static readonly DependencyProperty EndBlackOutDateTimeProperty = DependencyProperty.Register(
            nameof(EndBlackOutDateTime),
            typeof(DateTime),
            typeof(DatePickerBlackoutDatesBehavior),
            new PropertyMetadata(BlackOutDateTimeChanged));

        public DateTime StartBlackOutDateTime
        {
            get { return (DateTime) GetValue(StartBlackOutDateTimeProperty); }
            set { SetValue(StartBlackOutDateTimeProperty, value); }
        }

        public DateTime EndBlackOutDateTime
        {
            get { return (DateTime) GetValue(EndBlackOutDateTimeProperty); }
            set { SetValue(EndBlackOutDateTimeProperty, value); }
        }

        /// <summary>
        /// Can fire before the behavior is attached; UpdateBlackoutDates returns early in that case
        /// and OnAttached applies the values later.
        /// </summary>
        private static void BlackOutDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (DatePickerBlackoutDatesBehavior) d;
            behavior.UpdateBlackoutDates();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateBlackoutDates();
        }

        private void UpdateBlackoutDates()
        {
            // XAML can set the bound properties before attachment, when there is no picker yet.
            if (AssociatedObject == null)
            {
                return;
            }

            // With both bounds unset, the existing blackout dates are left in place and not
            // cleared.
            if (StartBlackOutDateTime == default(DateTime) && EndBlackOutDateTime == default(DateTime))
            {
                return;
            }

            // Clearing first keeps exactly one range, and it also removes any blackout dates added
            // to this picker elsewhere.
            AssociatedObject.BlackoutDates.Clear();

            // Example: with only End set, the range runs from DateTime.MinValue, so every day up
            // to and including End is blocked.
            var startDate = (StartBlackOutDateTime != default(DateTime)) ? StartBlackOutDateTime : DateTime.MinValue;

            var endDate = (EndBlackOutDateTime != default(DateTime)) ? EndBlackOutDateTime : DateTime.MaxValue;
            AssociatedObject.BlackoutDates.Add(
                new CalendarDateRange(startDate, endDate));
        }
    }
}

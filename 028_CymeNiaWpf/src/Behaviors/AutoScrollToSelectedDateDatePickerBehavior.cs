/*
 * Each time the DatePicker's calendar opens, moves the calendar's displayed month to the selected
 * date.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
namespace CymeNia.Wpf.Behaviors
{
    public class AutoScrollToSelectedDateDatePickerBehavior : Behavior<DatePicker>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.CalendarOpened += AssociatedObjectOnCalendarOpened;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.CalendarOpened -= AssociatedObjectOnCalendarOpened;
        }

        private void AssociatedObjectOnCalendarOpened(object sender, RoutedEventArgs e)
        {
            // With no selection, DisplayDate keeps whatever value it had.
            if (AssociatedObject.SelectedDate != null)
            {
                AssociatedObject.DisplayDate = AssociatedObject.SelectedDate.Value;
            }
        }
    }
}

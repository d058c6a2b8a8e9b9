namespace CymeNia.Wpf.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Holds one time value for a time picker. Only IsSelected is a dependency property, so only it
    /// can be bound or styled; Time is a plain CLR property with no change notification.
    /// </summary>
    public class TimeItem : ContentControl
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for IsSelected.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TimeItem));

        /// <summary>
        /// Gets or sets the time in this time item.
        /// </summary>
        public TimeSpan Time { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the element is selected.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}

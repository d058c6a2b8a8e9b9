/*
 * Switches the associated element's Style between two styles depending on a bool Condition.
 * Changes to Condition go through the static change callback into SetStyle. OnAttached applies the
 * current value once, which covers values set before attachment. Only Condition has a change
 * callback, so replacing either style after attachment takes effect the next time Condition
 * changes.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;
namespace CymeNia.Wpf.Behaviors
{
    // ReSharper disable once InconsistentNaming
    public sealed class ConditionalStyleSelectorBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The default is false, so FalseConditionStyle applies until Condition is set to true.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register("Condition", typeof(bool), typeof(ConditionalStyleSelectorBehavior), new PropertyMetadata(false, OnConditionPropertyChanged));
        public static readonly DependencyProperty TrueConditionStyleProperty = DependencyProperty.Register("TrueConditionStyle", typeof(Style), typeof(ConditionalStyleSelectorBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty FalseConditionStyleProperty = DependencyProperty.Register("FalseConditionStyle", typeof(Style), typeof(ConditionalStyleSelectorBehavior), new PropertyMetadata(null));

        public bool Condition
        {
            get { return (bool)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        public Style TrueConditionStyle
        {
            get { return (Style)GetValue(TrueConditionStyleProperty); }
            set { SetValue(TrueConditionStyleProperty, value); }
        }

        public Style FalseConditionStyle
        {
            get { return (Style)GetValue(FalseConditionStyleProperty); }
            set { SetValue(FalseConditionStyleProperty, value); }
        }

        /// <summary>
        /// This covers Condition values that arrived before attachment and were dropped by
        /// SetStyle's guard. It also covers Condition staying at its default, which fires no change
        /// callback.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            SetStyle(Condition);
        }

        private static void OnConditionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (ConditionalStyleSelectorBehavior)d;
            var newValue = (bool)e.NewValue;
            behavior.SetStyle(newValue);
        }

        private void SetStyle(bool condition)
        {
            // Condition can be bound before the behavior is attached to an element; this guard
            // keeps those early changes from failing.
            if (AssociatedObject == null)
            {
                return;
            }

            // If the chosen style is null, the element's Style is set to null. For example,
            // Condition true with no TrueConditionStyle clears the style.
            AssociatedObject.Style = condition ? TrueConditionStyle : FalseConditionStyle;
        }
    }
}

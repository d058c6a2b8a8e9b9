/*
 * Raises ValueChanged each time a chosen dependency property on a chosen object changes. It does
 * this by binding that property one way to its own private Value property and reacting to Value's
 * change callback. Dispose clears the binding, and then no further notifications arrive.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CymeNia.Common.Extensions;

namespace CymeNia.Wpf.Infrastructure
{
    public sealed class DependencyPropertyValueWatcher : DependencyObject, IDisposable
    {
        /// <summary>
        /// Value has type object, so it can mirror a property of any type. Its callback is the only
        /// path to ValueChanged.
        /// </summary>
        private static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(object),
                typeof(DependencyPropertyValueWatcher),
                new FrameworkPropertyMetadata(null, OnPropertyChanged));

        public event EventHandler ValueChanged;

        public DependencyPropertyValueWatcher(DependencyObject propertySource, DependencyProperty property)
        {
            var binding = new Binding
            {
                Path = new PropertyPath(property),
                Mode = BindingMode.OneWay,
                Source = propertySource
            };

            // A change raised while this binding is set happens inside the constructor, before
            // anyone can subscribe. Subscribers therefore see only later changes.
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        public void Dispose()
        {
            BindingOperations.ClearBinding(this, ValueProperty);
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DependencyPropertyValueWatcher)d).OnValueChanged();
        }

        private void OnValueChanged()
        {
            ValueChanged.RaiseEvent(this);
        }
    }
}

/*
 * Shows a watermark element as an adorner over a text box while it is empty and unfocused, and
 * removes the adorner when text appears or the box gains focus. Derived classes supply the text to
 * test through GetAssosiatedText. The adorner is built once on attach. Load, text changes and
 * IsFocused changes, which a DependencyPropertyValueWatcher reports, all re-run UpdateAdorner.
 * Visibility changes only toggle the adorner's Visibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;
using CymeNia.Wpf.Infrastructure;

namespace CymeNia.Wpf.Behaviors
{
    public abstract class TextBoxBaseWatermarkBehavior : Behavior<TextBoxBase>
    {
        public UIElement Watermark
        {
            get { return (UIElement)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(UIElement), typeof(TextBoxWatermarkBehavior));

        protected UiElementAdorner Adorner;

        private DependencyPropertyValueWatcher _focusPropertyWatcher;

        protected abstract string GetAssosiatedText();

        protected override void OnAttached()
        {
            base.OnAttached();
            Adorner = new UiElementAdorner(AssociatedObject, Watermark);
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            AssociatedObject.TextChanged += AssociatedObjectOnTextChanged;
            AssociatedObject.IsVisibleChanged += AssociatedObjectOnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            AssociatedObject.TextChanged -= AssociatedObjectOnTextChanged;
            AssociatedObject.IsVisibleChanged -= AssociatedObjectOnIsVisibleChanged;

            if (_focusPropertyWatcher != null)
            {
                _focusPropertyWatcher.Dispose();
            }
            _focusPropertyWatcher = null;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateAdorner();

            // The focus watcher is created only once the element has loaded, so focus changes
            // before then do not update the adorner. OnDetaching disposes the watcher.
            _focusPropertyWatcher = new DependencyPropertyValueWatcher(AssociatedObject, UIElement.IsFocusedProperty);
            _focusPropertyWatcher.ValueChanged += OnAssociatedObjectIsFocusedChanged;
        }

        private void AssociatedObjectOnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateAdorner();
        }

        private void OnAssociatedObjectIsFocusedChanged(object sender, System.EventArgs e)
        {
            UpdateAdorner();
        }

        private void AssociatedObjectOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Mirrors the text box's visibility without adding or removing the adorner, so
            // UpdateAdorner still decides whether it is attached.
            Adorner.Visibility = AssociatedObject.IsVisible
                ? Visibility.Visible
                : Visibility.Hidden;
        }

        private void UpdateAdorner()
        {
            // Example: with empty text and no focus the watermark is added. Typing a character or
            // focusing the box removes it.
            if (!string.IsNullOrEmpty(GetAssosiatedText()) || AssociatedObject.IsFocused)
            {
                AssociatedObject.TryRemoveAdorner(Adorner);
                return;
            }

            AssociatedObject.TryAddAdorner(Adorner);
        }
    }
}

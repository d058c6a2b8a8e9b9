/*
 * Attached properties that apply a height, checked state, visibility or style to an element only
 * inside a XAML designer. At run time the element is left as it is. Each property's change
 * callback checks IsInDesignMode and, when it is true, copies the attached value onto the
 * element's matching real property. ThrowIfIsNotInDesignMode guards code that should run only
 * inside the designer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CymeNia.Wpf.Infrastructure
{
    public static class DesignMode
    {
        /// <summary>
        /// Change callbacks run only when the value differs from the current one. Setting Height to
        /// its default 0 therefore never reaches OnHeightChanged, so 0 cannot be forced in the
        /// designer.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.RegisterAttached("Height", typeof(int), typeof(DesignMode), new PropertyMetadata(0, OnHeightChanged));

        /// <summary>
        /// The default is true, so only setting false is applied in the designer. Setting true
        /// fires no callback.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(DesignMode), new PropertyMetadata(true, OnIsCheckedChanged));

        /// <summary>
        /// The default is Visible, so only Hidden or Collapsed take effect in the designer.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.RegisterAttached("Visibility", typeof(Visibility), typeof(DesignMode), new PropertyMetadata(Visibility.Visible, OnVisibilityChanged));

        /// <summary>
        /// The default is null, so only a non-null style is applied.
        /// </summary>
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.RegisterAttached("Style", typeof(Style), typeof(DesignMode), new PropertyMetadata(null, OnStyleChanged));

        /// <summary>
        /// This reads the default value of the designer's IsInDesignMode property metadata. A
        /// designer overrides that default to true, while a running application keeps false.
        /// </summary>
        public static bool IsInDesignMode => (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;

        /// <summary>
        /// It throws a plain Exception whenever the code is not running in a designer.
        /// </summary>
        public static void ThrowIfIsNotInDesignMode()
        {
            if (!IsInDesignMode)
            {
                throw new Exception("Can be invoked in design time only.");
            }
        }

        public static int GetHeight(FrameworkElement frameworkElement)
        {
            return (int)frameworkElement.GetValue(HeightProperty);
        }

        public static void SetHeight(FrameworkElement frameworkElement, int height)
        {
            frameworkElement.SetValue(HeightProperty, height);
        }

        /// <summary>
        /// The accessors take ToggleButton, or FrameworkElement for the other properties. XAML can
        /// therefore attach these only to such elements, which lets the callbacks cast without
        /// checking.
        /// </summary>
        public static bool GetIsChecked(ToggleButton toggleButton)
        {
            return (bool)toggleButton.GetValue(IsCheckedProperty);
        }

        public static void SetIsChecked(ToggleButton toggleButton, bool isChecked)
        {
            toggleButton.SetValue(IsCheckedProperty, isChecked);
        }

        public static Visibility GetVisibility(FrameworkElement frameworkElement)
        {
            return (Visibility)frameworkElement.GetValue(VisibilityProperty);
        }

        public static void SetVisibility(FrameworkElement frameworkElement, Visibility visibility)
        {
            frameworkElement.SetValue(VisibilityProperty, visibility);
        }

        public static Style GetStyle(FrameworkElement frameworkElement)
        {
            return (Style)frameworkElement.GetValue(StyleProperty);
        }

        public static void SetStyle(FrameworkElement frameworkElement, Style style)
        {
            frameworkElement.SetValue(StyleProperty, style);
        }

        private static void OnHeightChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (IsInDesignMode)
            {
                var frameworkElement = (FrameworkElement)dependencyObject;
                // The int attached value widens to the double Height property.
                frameworkElement.Height = GetHeight(frameworkElement);
            }
        }

        private static void OnIsCheckedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (IsInDesignMode)
            {
                var toggleButton = (ToggleButton)dependencyObject;
                // IsChecked is a nullable bool, so the value is applied as true or false, never as
                // null.
                toggleButton.IsChecked = GetIsChecked(toggleButton);
            }
        }

        private static void OnVisibilityChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (IsInDesignMode)
            {
                var frameworkElement = (FrameworkElement)dependencyObject;
                frameworkElement.Visibility = GetVisibility(frameworkElement);
            }
        }

        private static void OnStyleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (IsInDesignMode)
            {
                var frameworkElement = (FrameworkElement)dependencyObject;
                // This sets a local Style, which replaces any style from resources while the
                // designer shows the element.
                frameworkElement.Style = GetStyle(frameworkElement);
            }
        }
    }
}

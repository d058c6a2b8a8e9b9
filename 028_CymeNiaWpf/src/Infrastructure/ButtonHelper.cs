/*
 * Declares three attached properties that a button can carry for its styles and templates to read:
 * extra content, a size for that content, and a busy flag. None of them has a change callback, so
 * setting one only stores the value, and any visible effect comes from whatever binds to it.
 */
using System.Windows;

namespace CymeNia.Wpf.Infrastructure
{
    public static class ButtonHelper
    {
        /// <summary>
        /// No metadata is given, so this property defaults to null, and the size and busy flag
        /// below default to their type defaults of 0 and false.
        /// </summary>
        public static readonly DependencyProperty AdditionalContentProperty =
            DependencyProperty.RegisterAttached(
                "AdditionalContent",
                typeof(object),
                typeof(ButtonHelper));

        public static void SetAdditionalContent(UIElement element, object value)
        {
            element.SetValue(AdditionalContentProperty, value);
        }
        
        public static object GetAdditionalContent(UIElement element)
        {
            return element.GetValue(AdditionalContentProperty);
        }

        public static readonly DependencyProperty AdditionalContentSizeProperty =
            DependencyProperty.RegisterAttached(
                "AdditionalContentSize",
                typeof(double),
                typeof(ButtonHelper));
        
        public static void SetAdditionalContentSize(UIElement element, double value)
        {
            element.SetValue(AdditionalContentSizeProperty, value);
        }
        
        public static double GetAdditionalContentSize(UIElement element)
        {
            return (double)element.GetValue(AdditionalContentSizeProperty);
        }

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.RegisterAttached(
                "IsBusy",
                typeof (bool),
                typeof (ButtonHelper));

        public static void SetIsBusy(UIElement element, bool value)
        {
            element.SetValue(IsBusyProperty, value);
        }

        public static bool GetIsBusy(UIElement element)
        {
            return (bool) element.GetValue(IsBusyProperty);
        }
    }
}

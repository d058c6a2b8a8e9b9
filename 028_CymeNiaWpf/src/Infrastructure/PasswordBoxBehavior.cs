/*
 * Lets a PasswordBox's Password take part in data binding through the BoundPassword attached
 * property, because Password is not a dependency property. Setting BindPassword to true subscribes
 * to PasswordChanged. Typed text is then pushed into BoundPassword, and values set on
 * BoundPassword are written into the box. A private per-box UpdatingPassword flag stops a value
 * that came from the box from being written back into it.
 */
using System.Windows;
using System.Windows.Controls;
using CymeNia.Common.Annotations;

namespace CymeNia.Wpf.Infrastructure
{
    public static class PasswordBoxBehavior
    {
        /// <summary>
        /// The default is an empty string, so setting an empty value at first fires no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty BoundPassword =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxBehavior), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        public static readonly DependencyProperty BindPassword =
            DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordBoxBehavior), new PropertyMetadata(false, OnBindPasswordChanged));

        /// <summary>
        /// This per-box flag is true only while HandlePasswordChanged is pushing the box's own text
        /// outward.
        /// </summary>
        private static readonly DependencyProperty UpdatingPassword =
            DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxBehavior), new PropertyMetadata(false));

        [UsedImplicitly]
        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(BindPassword);
        }

        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        [UsedImplicitly]
        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPassword, value);
        }

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A value set while BindPassword is false is never copied into the box, even after
            // BindPassword later becomes true. Only later changes are copied.
            if (d == null || !GetBindPassword(d))
            {
                return;
            }

            // The target is assumed to be a PasswordBox, and the cast throws for any other
            // element.
            var box = (PasswordBox)d;

            // only handle this event when the property is attached to a PasswordBox
            // and when the BindPassword attached property has been set to true
            // disconnect handler 
            box.PasswordChanged -= HandlePasswordChanged;

            var newPassword = (string)e.NewValue;

            // When the change came from the box itself, the flag is set, so the value that just
            // came from the box is not written back into it.
            if (!GetUpdatingPassword(box))
            {
                box.Password = newPassword;
            }

            // re-connect handler 
            box.PasswordChanged += HandlePasswordChanged;
        }

        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            // when the BindPassword attached property is set on a PasswordBox,
            // start listening to its PasswordChanged event
            if (!(dp is PasswordBox box))
            {
                return;
            }

            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;

            // Detaching on the old value and attaching on the new one means turning the flag on
            // twice never adds a second handler.
            if (oldValue)
            {
                box.PasswordChanged -= HandlePasswordChanged;
            }

            if (newValue)
            {
                box.PasswordChanged += HandlePasswordChanged;
            }
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;

            // set a flag to indicate that we're updating the password
            SetUpdatingPassword(box, true);

            // push the new password into the BoundPassword property
            SetBoundPassword(box, box.Password);
            SetUpdatingPassword(box, false);
        }

        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }
    }
}

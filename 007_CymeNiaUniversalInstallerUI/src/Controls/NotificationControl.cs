/*
 * A templated WPF control that shows a notification: an icon, a message and a dismiss button, each
 * paired with a Style property that a control template can bind to. When a template is applied,
 * the control looks up the part named PART_DismissNotificationButton and hooks that button's
 * Click. A click raises DismissRequested with the control as sender, so the host decides how to
 * remove the notification; the control's own code hides or removes nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;

namespace CymeNia.UniversalInstaller.UI.Controls
{
    /// <summary>
    /// Declares the dismiss button part name to template authors; a template without this part
    /// still works, because OnApplyTemplate skips wiring when the part is absent.
    /// </summary>
    [TemplatePart(Name = DismissNotificationButtonPartName)]
    public class NotificationControl : Control
    {
        /// <summary>
        /// Each of the six dependency properties below is registered with a null default and no
        /// change callback, so all of them are plain bindable values for the template.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(string), typeof(NotificationControl), new PropertyMetadata(null));

        [CanBeNull]
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly DependencyProperty IconTextBlockStyleProperty =
            DependencyProperty.Register(nameof(IconTextBlockStyle), typeof(Style), typeof(NotificationControl), new PropertyMetadata(null));

        [CanBeNull]
        public Style IconTextBlockStyle
        {
            get => (Style)GetValue(IconTextBlockStyleProperty);
            set => SetValue(IconTextBlockStyleProperty, value);
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(nameof(Message), typeof(string), typeof(NotificationControl), new PropertyMetadata(null));

        [CanBeNull]
        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public static readonly DependencyProperty MessageTextBlockStyleProperty =
            DependencyProperty.Register(nameof(MessageTextBlockStyle), typeof(Style), typeof(NotificationControl), new PropertyMetadata(null));

        [CanBeNull]
        public Style MessageTextBlockStyle
        {
            get => (Style)GetValue(MessageTextBlockStyleProperty);
            set => SetValue(MessageTextBlockStyleProperty, value);
        }

        public static readonly DependencyProperty DismissIconProperty =
            DependencyProperty.Register(nameof(DismissIcon), typeof(string), typeof(NotificationControl), new PropertyMetadata(null));

        [CanBeNull]
        public string DismissIcon
        {
            get => (string)GetValue(DismissIconProperty);
            set => SetValue(DismissIconProperty, value);
        }

        public static readonly DependencyProperty DismissButtonStyleProperty =
            DependencyProperty.Register(nameof(DismissButtonStyle), typeof(Style), typeof(NotificationControl), new PropertyMetadata(null));

        [CanBeNull]
        public Style DismissButtonStyle
        {
            get => (Style)GetValue(DismissButtonStyleProperty);
            set => SetValue(DismissButtonStyleProperty, value);
        }

        /// <summary>
        /// Must match the x:Name of the Button in the control template, or no dismiss click will
        /// ever reach DismissRequested.
        /// </summary>
        private const string DismissNotificationButtonPartName = "PART_DismissNotificationButton";

        public event EventHandler DismissRequested;


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // GetTemplateChild returns null when no element has this name, which the check below
            // handles; an element with this name that is not a Button makes the explicit cast
            // throw InvalidCastException.
            var dismissNotificationButton = (Button)GetTemplateChild(DismissNotificationButtonPartName);

            if (dismissNotificationButton != null)
            {
                dismissNotificationButton.Click += DismissNotificationButtonOnClick;
            }
        }

        /// <summary>
        /// The only path to DismissRequested; it passes this control as the sender to the
        /// RaiseEvent extension.
        /// </summary>
        private void DismissNotificationButtonOnClick(object sender, RoutedEventArgs e)
        {
            DismissRequested.RaiseEvent(this);
        }
    }
}

/*
 * Sends each KeyDown on the attached element to a bound command through TryExecute, with the
 * pressed Key as the argument. It marks the event handled and throws if no command is bound.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CymeNia.Common.Extensions;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class KeyDownWithArgsBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty KeyDownCommandProperty =
            DependencyProperty.Register("KeyDownCommand", typeof(ICommand), typeof(KeyDownWithArgsBehavior));

        public ICommand KeyDownCommand
        {
            // The getter is private, so the command can be set or bound from XAML but not read
            // from outside.
            private get { return (ICommand)GetValue(KeyDownCommandProperty); }
            set { SetValue(KeyDownCommandProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.KeyDown += AssociatedObjectKeyDown;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.KeyDown -= AssociatedObjectKeyDown;
            base.OnDetaching();
        }

        void AssociatedObjectKeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDownCommand == null)
            {
                throw new NullReferenceException("KeyDownCommand");
            }
            
            // Handled is set before TryExecute runs, so later KeyDown handlers on the route skip
            // the key unless they are registered for handled events.
            e.Handled = true;
            KeyDownCommand.TryExecute(e.Key);
        }
    }
}

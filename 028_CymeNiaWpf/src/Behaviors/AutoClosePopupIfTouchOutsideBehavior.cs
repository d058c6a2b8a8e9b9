/*
 * Closes the attached popup when a touch on the main window starts on a scrollbar outside it, or
 * when a touch begins to drag from outside it. On touch-down it records the position and checks
 * for a scrollbar. The first move away from that position checks which popup, if any, holds the
 * touched element, and touch-up re-arms that move check. The two fields carry state across the
 * three handlers in that order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public sealed class AutoClosePopupIfTouchOutsideBehavior : Behavior<Popup>
    {
        /// <summary>
        /// Window-relative position of the latest touch-down, which TouchMove compares against to
        /// detect the first movement.
        /// </summary>
        private Point _lastTouchDownPoint;
        /// <summary>
        /// Set after the first movement of a touch so the outside check runs once per gesture, and
        /// cleared on touch-up.
        /// </summary>
        private bool _isMoved;

        protected override void OnAttached()
        {
            base.OnAttached();
            Application.Current.MainWindow.TouchDown += MainWindowOnTouchDown;
            Application.Current.MainWindow.TouchMove += MainWindowOnTouchMove;
            Application.Current.MainWindow.TouchUp += MainWindowOnTouchUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            Application.Current.MainWindow.TouchDown -= MainWindowOnTouchDown;
            Application.Current.MainWindow.TouchMove -= MainWindowOnTouchMove;
            Application.Current.MainWindow.TouchUp -= MainWindowOnTouchUp;
        }

        private void MainWindowOnTouchDown(object sender, TouchEventArgs e)
        {
            _lastTouchDownPoint = e.GetTouchPoint(sender as Window).Position;

            if (AssociatedObject.IsOpen)
            {
                ClosePopupIfTouchScrollbar((DependencyObject) e.OriginalSource);
            }
        }

        private void MainWindowOnTouchMove(object sender, TouchEventArgs e)
        {
            if (_isMoved || !AssociatedObject.IsOpen)
            {
                return;
            }

            var currentPoint = e.GetTouchPoint(sender as Window).Position;
            double xDeltaFromTouchDown = currentPoint.X - _lastTouchDownPoint.X;
            double yDeltaFromTouchDown = currentPoint.Y - _lastTouchDownPoint.Y;

            // Any nonzero offset counts as movement; for example, moving from (10,10) to (10,11)
            // gives a Y delta of 1 and triggers the check.
            if (Math.Abs(xDeltaFromTouchDown) > 0 || Math.Abs(yDeltaFromTouchDown) > 0)
            {
                ClosePopupIfTouchOutside((DependencyObject) e.OriginalSource);
                _isMoved = true;
            }
        }

        private void MainWindowOnTouchUp(object sender, TouchEventArgs e)
        {
            _isMoved = false;
        }

        private void ClosePopupIfTouchOutside(DependencyObject dependencyObject)
        {
            DependencyObject parent =
                LogicalTreeHelper.GetParent(dependencyObject) ?? VisualTreeHelper.GetParent(dependencyObject);
            // Stops at the nearest enclosing Popup of any kind, so only a nearest popup equal to
            // the attached one keeps it open; reaching the root with no popup also closes it.
            while (parent != null && !(parent is Popup))
            {
                parent = LogicalTreeHelper.GetParent(parent) ?? VisualTreeHelper.GetParent(parent);
            }

            if (parent == AssociatedObject)
            {
                return;
            }

            AssociatedObject.IsOpen = false;
        }

        private void ClosePopupIfTouchScrollbar(DependencyObject dependencyObject)
        {
            DependencyObject parent =
                LogicalTreeHelper.GetParent(dependencyObject) ?? VisualTreeHelper.GetParent(dependencyObject);
            // Only a touch-down whose source lies inside a ScrollBar goes further; any other
            // touch-down leaves the popup alone.
            while (parent != null && !(parent is ScrollBar))
            {
                parent = LogicalTreeHelper.GetParent(parent) ?? VisualTreeHelper.GetParent(parent);
            }
            if (parent == null)
            {
                return;
            }

            DependencyObject parent2 = LogicalTreeHelper.GetParent(parent) ?? VisualTreeHelper.GetParent(parent);
            // parent2 is advanced before the comparison, so the first ancestor tested against the
            // popup is the scrollbar's grandparent.
            while (parent2 != null)
            {
                parent2 = LogicalTreeHelper.GetParent(parent2) ?? VisualTreeHelper.GetParent(parent2);
                if (parent2 == AssociatedObject)
                {
                    return;
                }
            }

            // Reached when no tested ancestor of the scrollbar is the attached popup.
            AssociatedObject.IsOpen = false;
        }
    }
}

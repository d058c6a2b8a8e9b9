/*
 * Two attached double properties that hold custom X and Y offsets for popup placement. They can be
 * set on any DependencyObject and default to 0. Nothing here positions a popup; the values are
 * only stored for whatever reads them, and the getters carry UsedImplicitly because no code shown
 * here calls them.
 */
using System.Windows;
using CymeNia.Common.Annotations;

namespace CymeNia.Wpf.Infrastructure
{
    public static class PopupPlacementBehavior
    {
        public static readonly DependencyProperty CustomPopupYPlacementProperty =
            DependencyProperty.RegisterAttached("CustomPopupYPlacement", typeof(double), typeof(PopupPlacementBehavior));

        [UsedImplicitly]
        public static double GetCustomPopupYPlacement(DependencyObject dp)
        {
            return (double)dp.GetValue(CustomPopupYPlacementProperty);
        }

        public static void SetCustomPopupYPlacement(DependencyObject dp, double value)
        {
            dp.SetValue(CustomPopupYPlacementProperty, value);
        }

        public static readonly DependencyProperty CustomPopupXPlacementProperty =
            DependencyProperty.RegisterAttached("CustomPopupXPlacement", typeof(double), typeof(PopupPlacementBehavior));

        [UsedImplicitly]
        public static double GetCustomPopupXPlacement(DependencyObject element)
        {
            return (double)element.GetValue(CustomPopupXPlacementProperty);
        }

        public static void SetCustomPopupXPlacement(DependencyObject element, double value)
        {
            element.SetValue(CustomPopupXPlacementProperty, value);
        }

    }
}

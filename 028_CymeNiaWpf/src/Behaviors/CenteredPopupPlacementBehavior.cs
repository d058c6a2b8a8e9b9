/*
 * Centers a Popup horizontally on its placement target and puts it below the target, or above it
 * when the space left down to the bottom of the system work area is too small. The popup's Loaded
 * event installs the placement callback. WPF then calls that callback with popup and target sizes
 * in device pixels, while the target position and work area are in WPF units, so the remaining
 * height is converted to pixels before the two are compared. The chosen offsets are stored on the
 * popup through PopupPlacementBehavior and also returned as the single placement.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using CymeNia.Common.Wpf;
using CymeNia.Wpf.Infrastructure;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class CenteredPopupPlacementBehavior : Behavior<Popup>
    {
        /// <summary>
        /// Resolved once per type in the static constructor, so every instance shares whatever
        /// WpfMeasureManagerContext.Current held when the type was first used.
        /// </summary>
        private static readonly IWpfMeasureManager WpfMeasureManager;

        static CenteredPopupPlacementBehavior()
        {
            WpfMeasureManager = WpfMeasureManagerContext.Current;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            base.OnDetaching();
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // WPF consults this callback only when the popup's Placement is Custom.
            AssociatedObject.CustomPopupPlacementCallback += CalculatePopupPlacement;
        }

        private CustomPopupPlacement[] CalculatePopupPlacement(
            Size popupSizeInPx,
            Size targetSizeInPx,
            Point offset)
        {
            Window mainWindow = Application.Current.MainWindow;

            var placementTarget = (FrameworkElement)AssociatedObject.PlacementTarget;
            // Top-left corner of the target in the main window's coordinate space, which is in WPF
            // units, not pixels.
            Point popupPlacementTargetDevicePixelPoint = placementTarget.TransformToAncestor(mainWindow)
                .Transform(new Point(0, 0));

            // A maximized window starts at the top of the work area, so its offset counts as zero;
            // otherwise Top is taken as its distance from that edge.
            double mainWindowRelativeToWorkingArea = (mainWindow.WindowState == WindowState.Maximized)
                ? 0.0
                : mainWindow.Top;

            // Example: work area 1040, window Top 100, target at Y 500 and 40 high leaves 400
            // units below the target, which are then converted to pixels.
            double availableHeightInPx = WpfMeasureManager.ConvertYAxisWpfUnitsToPixels(
                SystemParameters.WorkArea.Height
                - mainWindowRelativeToWorkingArea
                - popupPlacementTargetDevicePixelPoint.Y
                - placementTarget.ActualHeight);

            // Example: a 200 px wide target and a 300 px wide popup give -50, so the popup
            // overhangs 50 px on each side.
            double popupPlacementCenterTargetXInPixels = (targetSizeInPx.Width - popupSizeInPx.Width) / 2;
            // Offset equal to the target height places the popup just under the target; the
            // negative popup height places its bottom edge on the target's top. Equal space counts
            // as not enough.
            double yPlacementInPixels = (availableHeightInPx > popupSizeInPx.Height)
                ? targetSizeInPx.Height 
                : -popupSizeInPx.Height;

            // Kept as attached values on the popup so other code can read the last placement.
            PopupPlacementBehavior.SetCustomPopupXPlacement(
                AssociatedObject,
                popupPlacementCenterTargetXInPixels);
            PopupPlacementBehavior.SetCustomPopupYPlacement(
                AssociatedObject,
                yPlacementInPixels);

            return new[]
            {
                new CustomPopupPlacement()
                {
                    Point = new Point(
                        popupPlacementCenterTargetXInPixels,
                        yPlacementInPixels)
                }
            };
        }
    }
}

/*
 * Declares the attached properties that a dialog view sets on itself to describe how its hosting
 * window should behave. DialogWindowFactory reads placement, offsets, owner type, transparency,
 * resize mode and topmost when building and positioning the window, and DialogService reads
 * IsModal and ShouldBringToFront when showing it. Each property comes with a static Set and Get
 * accessor pair, and the registered metadata supplies the defaults that apply when a view sets
 * nothing.
 */
using System.Windows;
using CymeNia.Common.Annotations;

namespace CymeNia.Wpf.Dialogs
{
    public static class DialogView
    {
        /// <summary>
        /// Defaults to Center; the corner placements use the offsets below, while Center computes
        /// its position from the sizes.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.RegisterAttached("Placement", typeof(DialogStartupPlacement), typeof(DialogView), new PropertyMetadata(DialogStartupPlacement.Center));

        /// <summary>
        /// Registered without metadata, so the offset defaults to 0.0; the factory adds it to the
        /// left edge for the Left placements and to the right edge for the Right placements of the
        /// owner or work area.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.RegisterAttached("HorizontalOffset", typeof(double), typeof(DialogView));

        /// <summary>
        /// Also defaults to 0.0; it is added to the top edge for the Top placements and to the
        /// bottom edge for the Bottom placements.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(DialogView));

        /// <summary>
        /// Defaults to true, so a dialog is modal unless its view opts out; DialogService reads it
        /// to choose between ShowDialog and Show.
        /// </summary>
        public static readonly DependencyProperty IsModalProperty =
            DependencyProperty.RegisterAttached("IsModal", typeof(bool), typeof(DialogView), new PropertyMetadata(true));

        /// <summary>
        /// Copied directly into the created window's Topmost; defaults to false.
        /// </summary>
        public static readonly DependencyProperty TopmostProperty =
            DependencyProperty.RegisterAttached("Topmost", typeof(bool), typeof(DialogView), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to ActiveWindow, under which the factory falls back to the main window when no
        /// window is active.
        /// </summary>
        public static readonly DependencyProperty DialogOwnerTypeProperty =
            DependencyProperty.RegisterAttached("DialogOwnerType", typeof(DialogOwnerType), typeof(DialogView), new PropertyMetadata(DialogOwnerType.ActiveWindow));

        /// <summary>
        /// When true, DialogService activates the dialog window and, for a non-modal dialog shown
        /// straight away, the owner afterwards.
        /// </summary>
        public static readonly DependencyProperty ShouldBringToFrontProperty =
            DependencyProperty.RegisterAttached("ShouldBringToFront", typeof(bool), typeof(DialogView), new PropertyMetadata(true));

        /// <summary>
        /// Copied into the window's AllowsTransparency; the factory also sets WindowStyle.None on
        /// every window.
        /// </summary>
        public static readonly DependencyProperty AllowTransparencyProperty =
            DependencyProperty.RegisterAttached("AllowTransparency", typeof(bool), typeof(DialogView), new PropertyMetadata(true));

        /// <summary>
        /// Registered under the name "ResizeMode", and copied into the created window; defaults to
        /// CanResize.
        /// </summary>
        public static readonly DependencyProperty ResizeModeProperty =
            DependencyProperty.RegisterAttached(nameof(ResizeMode), typeof(ResizeMode), typeof(DialogView), new PropertyMetadata(ResizeMode.CanResize));

        /// <summary>
        /// Each Set/Get pair only wraps SetValue and GetValue; the Get methods cast, so the value
        /// must match the registered type.
        /// </summary>
        public static void SetPlacement(DependencyObject dp, DialogStartupPlacement value)
        {
            dp.SetValue(PlacementProperty, value);
        }

        [UsedImplicitly]
        public static DialogStartupPlacement GetPlacement(DependencyObject dp)
        {
            return (DialogStartupPlacement)dp.GetValue(PlacementProperty);
        }

        public static void SetHorizontalOffset(DependencyObject dp, double value)
        {
            dp.SetValue(HorizontalOffsetProperty, value);
        }

        [UsedImplicitly]
        public static double GetHorizontalOffset(DependencyObject dp)
        {
            return (double)dp.GetValue(HorizontalOffsetProperty);
        }

        public static void SetVerticalOffset(DependencyObject dp, double value)
        {
            dp.SetValue(VerticalOffsetProperty, value);
        }

        [UsedImplicitly]
        public static double GetVerticalOffset(DependencyObject dp)
        {
            return (double)dp.GetValue(VerticalOffsetProperty);
        }

        public static void SetIsModal(DependencyObject dp, bool value)
        {
            dp.SetValue(IsModalProperty, value);
        }

        [UsedImplicitly]
        public static bool GetIsModal(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsModalProperty);
        }

        public static void SetTopmost(DependencyObject dp, bool value)
        {
            dp.SetValue(TopmostProperty, value);
        }

        [UsedImplicitly]
        public static bool GetTopmost(DependencyObject dp)
        {
            return (bool)dp.GetValue(TopmostProperty);
        }

        public static void SetDialogOwnerType(DependencyObject dp, DialogOwnerType value)
        {
            dp.SetValue(DialogOwnerTypeProperty, value);
        }

        [UsedImplicitly]
        public static DialogOwnerType GetDialogOwnerType(DependencyObject dp)
        {
            return (DialogOwnerType)dp.GetValue(DialogOwnerTypeProperty);
        }

        public static void SetShouldBringToFront(DependencyObject dp, bool value)
        {
            dp.SetValue(ShouldBringToFrontProperty, value);
        }

        public static bool GetShouldBringToFront(DependencyObject dp)
        {
            return (bool)dp.GetValue(ShouldBringToFrontProperty);
        }

        public static void SetAllowTransparency(DependencyObject dp, bool value)
        {
            dp.SetValue(AllowTransparencyProperty, value);
        }

        public static bool GetAllowTransparency(DependencyObject dp)
        {
            return (bool)dp.GetValue(AllowTransparencyProperty);
        }

        public static void SetResizeMode(DependencyObject dp, ResizeMode value)
        {
            dp.SetValue(ResizeModeProperty, value);
        }

        public static ResizeMode GetResizeMode(DependencyObject dp)
        {
            return (ResizeMode)dp.GetValue(ResizeModeProperty);
        }
    }
}

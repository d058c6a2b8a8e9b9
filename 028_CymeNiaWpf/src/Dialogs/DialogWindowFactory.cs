/*
 * Builds the borderless OverlayableWindow that hosts a dialog view, choosing an owner window and a
 * position from the view's DialogView attached properties. CreateWindow picks the owner, copies
 * size, transparency, resize mode, overlay style and topmost into the window, and places it
 * relative to the owner when the owner is loaded, or else relative to the screen work area. While
 * the window is open it is repositioned whenever the owner moves or resizes, and Center placement
 * also recenters it when its own size changes; all owner subscriptions are removed once the window
 * closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CymeNia.Common.Annotations;
using CymeNia.Common.SystemUtilities;
using CymeNia.Wpf.Infrastructure;

namespace CymeNia.Wpf.Dialogs
{
    [UsedImplicitly]
    public class DialogWindowFactory : IDialogWindowFactory
    {
        private readonly IVirtualKeyboard _virtualKeyboard;

        public DialogWindowFactory(IVirtualKeyboard virtualKeyboard)
        {
            _virtualKeyboard = virtualKeyboard;
            // Transparent by default; a new value applies only to windows created after it is set.
            WindowBackground = Brushes.Transparent;
        }

        public Brush WindowBackground { get; set; }

        /// <summary>
        /// Returns the window unshown; DialogService decides whether to show it modally.
        /// </summary>
        public Window CreateWindow(IDialogView dialogView)
        {
            var dialogUiElement = (UIElement)dialogView;

            var popupOwnerType = DialogView.GetDialogOwnerType(dialogUiElement);
            Window popupOwner;
            switch (popupOwnerType)
            {
                case DialogOwnerType.ActiveWindow:
                    // SingleOrDefault throws if more than one window reports IsActive; when none
                    // does, the main window is the owner.
                    popupOwner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
                    break;
                case DialogOwnerType.MainWindow:
                    popupOwner = Application.Current.MainWindow;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("popupOwnerType");
            }

            var allowTransparency = DialogView.GetAllowTransparency(dialogUiElement);
            var resizeMode = DialogView.GetResizeMode(dialogUiElement);
            // An owner that has not been loaded yet is not used: the window gets no owner and is
            // positioned against the screen work area instead. SizeToContent lets the content
            // override the Width and Height copied from the view.
            var popup = new OverlayableWindow
            {
                Width = dialogView.Width,
                Height = dialogView.Height,
                Owner = popupOwner.IsLoaded ? popupOwner : null,
                InnerContent = dialogUiElement,
                AllowsTransparency = allowTransparency,
                ResizeMode = resizeMode,
                WindowStyle = WindowStyle.None,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                Background = WindowBackground,
                OverlayRectangleStyle = OverlayHelper.GetOverlayRectangleStyle(dialogUiElement),
                Topmost = DialogView.GetTopmost(dialogUiElement)
            };

            // Initial placement; the handlers below repeat it whenever the owner moves or resizes.
            SetPopupPosition(popup, dialogUiElement);

            // We want to clean references to prevent memory leak.
            // Since we cannot unsubscribe from popup that is closing, we have to do that in occuring handler.
            EventHandler popupClosedHandler = null;

            // Need to hold reference to subscribe and then unsubscribe in occuring handlers.
            EventHandler windowLocationChangedHandler = null;
            SizeChangedEventHandler windowSizeChangedHandler = null;

            // Both owner handlers recompute the whole placement, so a corner-placed dialog follows
            // the owner's edges. Example: BottomRight with offsets (-300, -200) under an owner
            // that grows from 800x600 to 1000x700 moves from (500, 400) to (700, 500).
            windowLocationChangedHandler = (sender, e) =>
            {
                SetPopupPosition(popup, dialogUiElement);
            };
            windowSizeChangedHandler = (sender, e) =>
            {
                SetPopupPosition(popup, dialogUiElement);
            };

            // Clearing InnerContent releases the dialog view from the window.
            popupClosedHandler = (sender, args) =>
            {
                // We have to clear this because the dialog will be released after closing occured, but the popup window is holding reference to it.
                popup.InnerContent = null;

                // Auto-unsubscribing single event handler.
                popup.Closed -= popupClosedHandler;

                // Owner is null when no loaded owner was available, in which case no owner
                // handlers were attached.
                if (popup.Owner != null)
                {
                    popup.Owner.LocationChanged -= windowLocationChangedHandler;
                    popup.Owner.SizeChanged -= windowSizeChangedHandler;
                }
            };

            popup.Closed += popupClosedHandler;

            // Owner events are hooked only for an owned window; an unowned window keeps its screen
            // position.
            if (popup.Owner != null)
            {
                popup.Owner.LocationChanged += windowLocationChangedHandler;
                popup.Owner.SizeChanged += windowSizeChangedHandler;
            }

            return popup;
        }

        /// <summary>
        /// The presence of an owner alone decides which coordinate space, owner or screen work
        /// area, the placement uses.
        /// </summary>
        private void SetPopupPosition(Window popup, UIElement childDialogElement)
        {
            if (popup.Owner != null)
            {
                SetPopupPositionRelativeToOwner(popup, childDialogElement);
            }
            else
            {
                SetPopupPositionRelativeToScreen(popup, childDialogElement);
            }
        }

        /// <summary>
        /// Computes an offset from the owner's ActualWidth and ActualHeight and the view's
        /// placement and offsets, and passes it to SetStartupLocationByOffsetRelativeToOwner.
        /// </summary>
        private void SetPopupPositionRelativeToOwner(Window popup, UIElement childDialogUiElement)
        {
            var popupOwner = popup.Owner;
            var popupPlacement = (DialogStartupPlacement)childDialogUiElement.GetValue(DialogView.PlacementProperty);
            var horizontalOffset = (double)childDialogUiElement.GetValue(DialogView.HorizontalOffsetProperty);
            var verticalOffset = (double)childDialogUiElement.GetValue(DialogView.VerticalOffsetProperty);
            switch (popupPlacement)
            {
                case DialogStartupPlacement.Center:
                    popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // RenderSize is zero before the first layout, so on the first call only
                    // CenterOwner applies; later calls compute the center explicitly. Example:
                    // owner 800x600 and popup 300x200 give the offset (250, 200).
                    if (popup.RenderSize != default(Size))
                    {
                        popup.SetStartupLocationByOffsetRelativeToOwner(
                            new Point((popupOwner.ActualWidth - popup.ActualWidth) / 2, (popupOwner.ActualHeight - popup.ActualHeight) / 2));
                    }

                    popup.SizeChanged -= RepositionWhenSizeChangeOutsideKeyboard;
                    popup.SizeChanged += RepositionWhenSizeChangeOutsideKeyboard;

                    // Recenters after the dialog's own size changes, which the owner handlers do
                    // not catch.
                    void RepositionWhenSizeChangeOutsideKeyboard(object sender, SizeChangedEventArgs e)
                    {
                        // While the virtual keyboard is shown, a size change does not recenter the
                        // window.
                        if (_virtualKeyboard.IsShown)
                        {
                            return;
                        }

                        // The first layout (PreviousSize zero) and events with an unchanged size
                        // are skipped. Example: growing to 400x250 inside an 800x600 owner
                        // recenters at (200, 175).
                        if (e.PreviousSize != default(Size) && e.PreviousSize != e.NewSize)
                        {
                            popup.SetStartupLocationByOffsetRelativeToOwner(
                                new Point((popupOwner.ActualWidth - e.NewSize.Width) / 2, (popupOwner.ActualHeight - e.NewSize.Height) / 2));
                        }
                    }

                    break;
                case DialogStartupPlacement.TopLeft:
                    popup.SetStartupLocationByOffsetRelativeToOwner(new Point(horizontalOffset, verticalOffset));
                    break;
                case DialogStartupPlacement.TopRight:
                    // The offset is added to the owner's right edge: owner width 800 with
                    // HorizontalOffset -300 gives x = 500.
                    popup.SetStartupLocationByOffsetRelativeToOwner(new Point(popupOwner.ActualWidth + horizontalOffset, verticalOffset));
                    break;
                case DialogStartupPlacement.BottomLeft:
                    popup.SetStartupLocationByOffsetRelativeToOwner(new Point(horizontalOffset, popupOwner.ActualHeight + verticalOffset));
                    break;
                case DialogStartupPlacement.BottomRight:
                    popup.SetStartupLocationByOffsetRelativeToOwner(new Point(popupOwner.ActualWidth + horizontalOffset, popupOwner.ActualHeight + verticalOffset));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("popupPlacement", popupPlacement, null);
            }
        }

        /// <summary>
        /// Same placement rules as the owner-relative version, measured against
        /// SystemParameters.WorkArea, without the virtual keyboard check.
        /// </summary>
        private void SetPopupPositionRelativeToScreen(Window popup, UIElement childDialogUiElement)
        {
            // Captured once per call; OnPopupSizeChanged recenters against this value.
            var workArea = SystemParameters.WorkArea;
            var popupPlacement = (DialogStartupPlacement)childDialogUiElement.GetValue(DialogView.PlacementProperty);
            var horizontalOffset = (double)childDialogUiElement.GetValue(DialogView.HorizontalOffsetProperty);
            var verticalOffset = (double)childDialogUiElement.GetValue(DialogView.VerticalOffsetProperty);
            switch (popupPlacement)
            {
                case DialogStartupPlacement.Center:
                    // Before the first layout only CenterScreen applies; once RenderSize is known
                    // the center is computed, e.g. a 1920x1040 work area and a 400x300 popup give
                    // (760, 370).
                    popup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (popup.RenderSize != default(Size))
                    {
                        popup.SetStartupLocationByOffsetRelativeToScreen(
                            new Point((workArea.Width - popup.ActualWidth) / 2, (workArea.Height - popup.ActualHeight) / 2));
                    }

                    popup.SizeChanged -= OnPopupSizeChanged;
                    popup.SizeChanged += OnPopupSizeChanged;
                    break;
                case DialogStartupPlacement.TopLeft:
                    popup.SetStartupLocationByOffsetRelativeToScreen(new Point(horizontalOffset, verticalOffset));
                    break;
                case DialogStartupPlacement.TopRight:
                    popup.SetStartupLocationByOffsetRelativeToScreen(new Point(workArea.Width + horizontalOffset, verticalOffset));
                    break;
                case DialogStartupPlacement.BottomLeft:
                    popup.SetStartupLocationByOffsetRelativeToScreen(new Point(horizontalOffset, workArea.Height + verticalOffset));
                    break;
                case DialogStartupPlacement.BottomRight:
                    popup.SetStartupLocationByOffsetRelativeToScreen(new Point(workArea.Width + horizontalOffset, workArea.Height + verticalOffset));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("popupPlacement", popupPlacement, null);
            }

            // Recenters within the work area after a real size change, skipping the first layout
            // just like the owner-relative handler.
            void OnPopupSizeChanged(object sender, SizeChangedEventArgs e)
            {
                if (e.PreviousSize != default(Size) && e.PreviousSize != e.NewSize)
                {
                    popup.SetStartupLocationByOffsetRelativeToScreen(
                        new Point((workArea.Width - e.NewSize.Width) / 2, (workArea.Height - e.NewSize.Height) / 2));
                }
            }
        }
    }
}

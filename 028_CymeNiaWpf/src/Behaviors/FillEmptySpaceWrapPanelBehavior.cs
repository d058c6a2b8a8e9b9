/*
 * Switches an attached WrapPanel between horizontal and vertical wrapping so that it stays inside
 * the size of a chosen container element. Loaded and SizeChanged both run the same check. The
 * check reads the panel's current orientation and compares the panel's actual size with the
 * container's. It then either flips the orientation or only caps the dimension that wrapping
 * depends on. Nothing happens until TargetSpaceContainerControl is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
public sealed class FillEmptySpaceWrapPanelBehavior : Behavior<WrapPanel>
{
    public static readonly DependencyProperty TargetSpaceContainerControlProperty = DependencyProperty.Register(
        nameof(TargetSpaceContainerControl),
        typeof(FrameworkElement),
        typeof(FillEmptySpaceWrapPanelBehavior));

    public FrameworkElement TargetSpaceContainerControl
    {
        // The getter is private, so only this behavior reads the container. XAML and bindings
        // still set it through the dependency property.
        private get { return (FrameworkElement)GetValue(TargetSpaceContainerControlProperty); }
        set { SetValue(TargetSpaceContainerControlProperty, value); }
    }

    protected override void OnAttached()
    {
        AssociatedObject.Loaded += WrapPanelOnLoad;
        AssociatedObject.SizeChanged += WrapPanelOnSizeChanged;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= WrapPanelOnLoad;
        AssociatedObject.SizeChanged -= WrapPanelOnSizeChanged;
    }

    private void WrapPanelOnLoad(object sender, EventArgs e)
    {
        SetWrappingOrientation();
    }

    [SuppressMessage("SonarQube", "S1172:Remove unused function parameters", Justification = "Required.")]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
    private void WrapPanelOnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        SetWrappingOrientation();
    }

    private void SetWrappingOrientation()
    {
        if (TargetSpaceContainerControl == null)
        {
            return;
        }

        switch (AssociatedObject.Orientation)
        {
            case Orientation.Horizontal:
                // A horizontal panel taller than the container has wrapped into more rows than
                // fit, so it becomes vertical with its height capped and its width unbounded. For
                // example, a panel 300 high in a 200-high container becomes vertical with
                // MaxHeight 200.
                if (AssociatedObject.ActualHeight > TargetSpaceContainerControl.ActualHeight)
                {
                    AssociatedObject.Orientation = Orientation.Vertical;
                    AssociatedObject.MaxWidth = double.PositiveInfinity;
                    AssociatedObject.MaxHeight = TargetSpaceContainerControl.ActualHeight;
                    break;
                }

                // The panel stays horizontal, and its width is capped to the container's width so
                // items wrap at the container's edge.
                AssociatedObject.MaxWidth = TargetSpaceContainerControl.ActualWidth;
                break;
            case Orientation.Vertical:
                // A vertical panel narrower than the container leaves spare width, so it turns
                // back to horizontal, lifts the height cap and caps the width instead.
                if (AssociatedObject.ActualWidth < TargetSpaceContainerControl.ActualWidth)
                {
                    AssociatedObject.Orientation = Orientation.Horizontal;
                    AssociatedObject.MaxHeight = double.PositiveInfinity;
                    AssociatedObject.MaxWidth = TargetSpaceContainerControl.ActualWidth;
                    break;
                }

                // The panel stays vertical, and its height is capped to the container's height so
                // columns wrap at the container's bottom.
                AssociatedObject.MaxHeight = TargetSpaceContainerControl.ActualHeight;
                break;
            default:
                // Orientation has only two values, so this arm is reached only for a value outside
                // the enum.
                throw new ArgumentOutOfRangeException(nameof(Orientation), AssociatedObject.Orientation, null);
        }
    }
}
}

/*
 * Shows an extra element in a holder panel only while the attached items panel is wider than its
 * ItemsPresenter parent, that is, while its items overflow. On attach the behavior takes the
 * direct visual parent as the presenter. It re-checks the widths on every LayoutUpdated.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
public sealed class TrimItemsPanelBehavior : Behavior<FrameworkElement>
{
    private ItemsPresenter _itemsPresenter;

    public static readonly DependencyProperty TrimmingElementHolderProperty = DependencyProperty.Register(
        nameof(TrimmingElementHolder),
        typeof(Panel),
        typeof(TrimItemsPanelBehavior));

    public static readonly DependencyProperty TrimmingElementProperty = DependencyProperty.Register(
        nameof(TrimmingElement),
        typeof(UIElement),
        typeof(TrimItemsPanelBehavior));

    public Panel TrimmingElementHolder
    {
        get { return (Panel)GetValue(TrimmingElementHolderProperty); }
        set { SetValue(TrimmingElementHolderProperty, value); }
    }

    public UIElement TrimmingElement
    {
        get { return (UIElement)GetValue(TrimmingElementProperty); }
        set { SetValue(TrimmingElementProperty, value); }
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        // The direct visual parent must already be an ItemsPresenter when the behavior attaches,
        // or the cast throws.
        _itemsPresenter = (ItemsPresenter)VisualTreeHelper.GetParent(AssociatedObject);
        _itemsPresenter.LayoutUpdated += ItemsPresenterOnLayoutUpdated;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        _itemsPresenter.LayoutUpdated -= ItemsPresenterOnLayoutUpdated;
    }

    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1117:ParametersMustBeOnSameLineOrSeparateLines", Justification = "Reviewed.")]
    private void ItemsPresenterOnLayoutUpdated(object sender, EventArgs e)
    {
        // For example, a presenter 400 wide holding a panel 520 wide counts as overflowed, so the
        // element is added.
        var isOverflowed = _itemsPresenter.ActualWidth < AssociatedObject.ActualWidth;

        // The Contains checks keep the element in the holder at most once and skip removing it
        // when it is absent.
        if (isOverflowed && !TrimmingElementHolder.Children.Contains(TrimmingElement))
        {
            TrimmingElementHolder.Children.Add(TrimmingElement);
        }

        if (!isOverflowed && TrimmingElementHolder.Children.Contains(TrimmingElement))
        {
            TrimmingElementHolder.Children.Remove(TrimmingElement);
        }
    }
}
}

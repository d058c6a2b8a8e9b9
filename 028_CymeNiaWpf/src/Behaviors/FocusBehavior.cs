/*
 * Keeps a bindable IsFocused flag and the attached element's keyboard focus in step, in both
 * directions. Setting IsFocused to true calls Focus through the property-changed callback, and so
 * does loading the element while the flag is already true. GotFocus and LostFocus write the real
 * state back into the flag so a binding sees it. Setting the flag to false only records the value
 * and does not move focus away.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
public sealed class FocusBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.Register(
        nameof(IsFocused),
        typeof(bool),
        typeof(FocusBehavior),
        new PropertyMetadata(false, OnIsFocusedChanged));

    public bool IsFocused
    {
        get { return (bool)GetValue(IsFocusedProperty); }
        set { SetValue(IsFocusedProperty, value); }
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        AssociatedObject.GotFocus += AssociatedObjectOnGotFocus;
        AssociatedObject.LostFocus += AssociatedObjectOnLostFocus;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        AssociatedObject.GotFocus -= AssociatedObjectOnGotFocus;
        AssociatedObject.LostFocus -= AssociatedObjectOnLostFocus;
    }

    private void CheckFocus()
    {
        // The null check covers a value set before the behavior is attached, when AssociatedObject
        // is still null. Only a true value calls Focus.
        if (IsFocused && AssociatedObject != null)
        {
            AssociatedObject.Focus();
        }
    }

    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1629:DocumentationTextMustEndWithAPeriod", Justification = "Reviewed.")]
    private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
        // A true value set earlier, for example from a binding before the element loaded, is
        // applied again once the element is loaded.
        CheckFocus();
    }

    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1117:ParametersMustBeOnSameLineOrSeparateLines", Justification = "Reviewed.")]
    [SuppressMessage("SonarQube", "S1172:Remove unused function parameters", Justification = "Required.")]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1629:DocumentationTextMustEndWithAPeriod", Justification = "Reviewed.")]
    private void AssociatedObjectOnGotFocus(object sender, RoutedEventArgs e)
    {
        // This change fires OnIsFocusedChanged, which calls Focus again on the element that
        // already holds focus.
        IsFocused = true;
    }

    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1117:ParametersMustBeOnSameLineOrSeparateLines", Justification = "Reviewed.")]
    [SuppressMessage("SonarQube", "S1172:Remove unused function parameters", Justification = "Required.")]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1629:DocumentationTextMustEndWithAPeriod", Justification = "Reviewed.")]
    private void AssociatedObjectOnLostFocus(object sender, RoutedEventArgs e)
    {
        // This change also fires the callback, but CheckFocus does nothing for false.
        IsFocused = false;
    }

    private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((FocusBehavior)d).CheckFocus();
    }
}
}

/*
 * Fills a Run with a trimmed copy of Text so that, together with the other Runs in the same
 * TextBlock, the text stays within MaxTextBlockLength characters. On Loaded it starts watching the
 * Text of every other Run in the parent. ChangeText then recomputes whenever Text or any of those
 * sibling texts changes. Each kept character is preceded by a zero-width space, and "..." is
 * appended when characters were cut.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CymeNia.Common.Extensions;
using CymeNia.Wpf.Infrastructure;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
public sealed class TrimmedRunBehavior : Behavior<Run>
{
    private const string Trimmer = "...";

    /// <summary>
    /// Holds one watcher per sibling Run. All of them are disposed and cleared on detach.
    /// </summary>
    private readonly List<DependencyPropertyValueWatcher> _dependencyPropertyValueWatchers;

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(Text),
        typeof(string),
        typeof(TrimmedRunBehavior),
        new PropertyMetadata(null, OnTextChanged));

    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    /// <summary>
    /// This is a plain CLR property, so changing it recomputes nothing until the next change to
    /// Text or to a sibling. At the default of 0, any non-empty text becomes just "...".
    /// </summary>
    public int MaxTextBlockLength { get; set; }

    public TrimmedRunBehavior()
    {
        _dependencyPropertyValueWatchers = new List<DependencyPropertyValueWatcher>();
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Loaded += AssociatedObjectOnLoaded;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.Loaded -= AssociatedObjectOnLoaded;

        _dependencyPropertyValueWatchers.ForEach(w => w.Dispose());
        _dependencyPropertyValueWatchers.Clear();
    }

    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1202:ElementsMustBeOrderedByAccess", Justification = "Reviewed.")]
    private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribes after the first load so that a second Loaded does not add duplicate
        // watchers.
        AssociatedObject.Loaded -= AssociatedObjectOnLoaded;

        GetOtherRuns().ForEach(SubscribeToRunTextChanged);

        // Applies a Text value set before loading, now that the sibling runs are known.
        if (!string.IsNullOrEmpty(this.Text))
        {
            ChangeText(this.Text);
        }
    }

    private IReadOnlyCollection<Run> GetOtherRuns() =>
        ((TextBlock)AssociatedObject.Parent).Inlines.Cast<Run>().Except(new[] { AssociatedObject }).ToList();

    private void SubscribeToRunTextChanged(Run run)
    {
        var watcher = new DependencyPropertyValueWatcher(run, Run.TextProperty);

        _dependencyPropertyValueWatchers.Add(watcher);

        watcher.ValueChanged += OnInlineValueChanged;
    }

    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
    private void OnInlineValueChanged(object sender, EventArgs e)
    {
        ChangeText(Text);
    }

    private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((TrimmedRunBehavior)d).ChangeText((string)e.NewValue);
    }

    private void ChangeText(string text)
    {
        if (AssociatedObject == null)
        {
            return;
        }

        if (text == null)
        {
            text = string.Empty;
        }

        var otherRuns = GetOtherRuns();
        // Subtracts the length of the "..." marker and of the non-null sibling texts from
        // MaxTextBlockLength, with a floor of zero. For example, 20 - 3 - 6 for a sibling "Name: "
        // leaves 11 characters.
        var maxLength = Math.Max(0, MaxTextBlockLength - Trimmer.Length - otherRuns.Where(r => r.Text != null).Sum(r => r.Text.Length));

        var isTrimmed = false;
        if (text.Length > maxLength)
        {
            // Trim removes whitespace at the edges of the kept part, so the result can be shorter
            // than maxLength.
            text = text.Substring(0, maxLength).Trim();

            isTrimmed = true;
        }

        var builder = new StringBuilder();
        foreach (var ch in text)
        {
            // U+200B is a zero-width space, placed before every character including the first. It
            // lets the text wrap between any two characters without showing a gap, and it doubles
            // the string's length.
            builder.Append('\u200B');
            builder.Append(ch);
        }

        text = builder.ToString();

        if (isTrimmed)
        {
            // The marker is added after interleaving, so its dots carry no zero-width spaces.
            text += Trimmer;
        }

        AssociatedObject.Text = text;
    }
}
}

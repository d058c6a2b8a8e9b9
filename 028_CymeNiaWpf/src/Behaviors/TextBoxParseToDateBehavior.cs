/*
 * Turns a TextBox into a date entry field bound to a nullable Date. Text is parsed when the user
 * presses Return or the box loses keyboard focus. A parsed date outside every restricted range
 * becomes Date, and blank text clears it. Anything else switches the box and an optional feedback
 * element to their invalid styles while Date keeps its previous value. In the other direction, a
 * non-null Date is written back to the text through DateTimeFormatter. The first click after the
 * box was left or submitted selects all text and restores the normal styles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CymeNia.Common.DateTimeFormatting;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class TextBoxParseToDateBehavior : Behavior<TextBox>
    {
        private const DateTimeStyles DateStyles = DateTimeStyles.AllowWhiteSpaces;
        /// <summary>
        /// Number of years on either side of the current year accepted when no BlackoutDates are
        /// given.
        /// </summary>
        private const int DefaultDateRange = 100;

        /// <summary>
        /// Computed once when the type is initialized; with current year Y, the bounds are January
        /// 1 of Y-100 and January 1 of Y+100.
        /// </summary>
        private static readonly DateTime DefaultMinDate = GetMinDate();

        private static readonly DateTime DefaultMaxDate = GetMaxDate();

        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register(
                nameof(Date),
                typeof(DateTime?),
                typeof(TextBoxParseToDateBehavior),
                new PropertyMetadata(null, OnDateChanged));

        public static readonly DependencyProperty DateFormatProperty =
            DependencyProperty.Register(
                nameof(DateFormat),
                typeof(DateTimeFormat),
                typeof(TextBoxParseToDateBehavior),
                new PropertyMetadata(DateTimeFormat.ShortDate));

        public static readonly DependencyProperty NormalTextBoxStyleProperty =
            DependencyProperty.Register(
                nameof(NormalTextBoxStyle),
                typeof(Style),
                typeof(TextBoxParseToDateBehavior));

        public static readonly DependencyProperty InvalidTextBoxStyleProperty =
            DependencyProperty.Register(
                nameof(InvalidTextBoxStyle),
                typeof(Style),
                typeof(TextBoxParseToDateBehavior));

        public static readonly DependencyProperty BlackoutDatesProperty =
            DependencyProperty.Register(
                nameof(BlackoutDates),
                typeof(CalendarBlackoutDatesCollection),
                typeof(TextBoxParseToDateBehavior));

        public static readonly DependencyProperty FeedbackElementProperty =
            DependencyProperty.Register(
                nameof(FeedbackElement),
                typeof(FrameworkElement),
                typeof(TextBoxParseToDateBehavior),
                new PropertyMetadata(null, FeedbackElementChanged));

        public static readonly DependencyProperty NormalFeedbackElementStyleProperty =
            DependencyProperty.Register(
                nameof(NormalFeedbackElementStyle),
                typeof(Style),
                typeof(TextBoxParseToDateBehavior));

        public static readonly DependencyProperty InvalidFeedbackElementStyleProperty =
            DependencyProperty.Register(
                nameof(InvalidFeedbackElementStyle),
                typeof(Style),
                typeof(TextBoxParseToDateBehavior));

        /// <summary>
        /// True from the first click until the next Return or focus loss; it keeps later clicks
        /// from reselecting the text while the user edits.
        /// </summary>
        private bool _isFocused;

        public DateTime? Date
        {
            get => (DateTime?)GetValue(DateProperty);
            set
            {
                SetValue(DateProperty, value);

                // Only a non-null date is written back, so clearing Date leaves the typed text
                // alone. After each successful parse, the text is rewritten in the configured
                // format.
                if (value != null && AssociatedObject != null)
                {
                    AssociatedObject.Text = DateTimeFormatter.Format(value.Value, DateFormat, true);
                }
            }
        }

        public Style NormalTextBoxStyle
        {
            get => (Style)GetValue(NormalTextBoxStyleProperty);
            set => SetValue(NormalTextBoxStyleProperty, value);
        }

        public Style InvalidTextBoxStyle
        {
            get => (Style)GetValue(InvalidTextBoxStyleProperty);
            set => SetValue(InvalidTextBoxStyleProperty, value);
        }

        public DateTimeFormat DateFormat
        {
            get => (DateTimeFormat)GetValue(DateFormatProperty);
            set => SetValue(DateFormatProperty, value);
        }

        public CalendarBlackoutDatesCollection BlackoutDates
        {
            get => (CalendarBlackoutDatesCollection)GetValue(BlackoutDatesProperty);
            set => SetValue(BlackoutDatesProperty, value);
        }

        public FrameworkElement FeedbackElement
        {
            get => (FrameworkElement)GetValue(FeedbackElementProperty);
            set => SetValue(FeedbackElementProperty, value);
        }

        public Style NormalFeedbackElementStyle
        {
            get => (Style)GetValue(NormalFeedbackElementStyleProperty);
            set => SetValue(NormalFeedbackElementStyleProperty, value);
        }

        public Style InvalidFeedbackElementStyle
        {
            get => (Style)GetValue(InvalidFeedbackElementStyleProperty);
            set => SetValue(InvalidFeedbackElementStyleProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseUp += AssociatedObjectOnPreviewMouseUp;
            AssociatedObject.PreviewKeyDown += AssociatedObjectOnPreviewKeyDown;
            AssociatedObject.PreviewLostKeyboardFocus += AssociatedObjectOnPreviewLostKeyboardFocus;

            // Shows a Date that was bound before the behavior attached.
            if (Date != null)
            {
                AssociatedObject.Text = DateTimeFormatter.Format(Date.Value, DateFormat, true);
            }
        }

        /// <summary>
        /// Bindings set the dependency property directly and bypass the CLR setter, so this
        /// callback routes changes through the setter to update the text. The SetValue inside the
        /// setter receives an equal value and does not fire this callback again.
        /// </summary>
        private static void OnDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxParseToDateBehavior behaviour = (TextBoxParseToDateBehavior)d;
            DateTime? value = (DateTime?)e.NewValue;

            behaviour.Date = value;
        }

        private static void FeedbackElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxParseToDateBehavior behaviour = (TextBoxParseToDateBehavior)d;
            FrameworkElement value = (FrameworkElement)e.NewValue;

            behaviour.FeedbackElement = value;
        }

        private void AssociatedObjectOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The key is not marked handled, so Return still reaches the TextBox and any other
            // handlers.
            if (e.Key != Key.Return)
            {
                return;
            }

            // Resetting the flag lets the next click select all text again.
            _isFocused = false;

            TryParseAssociatedObjectText();

            // Parsing may have replaced the text with its formatted form, so the caret is moved to
            // the new end.
            AssociatedObject.CaretIndex = AssociatedObject.Text.Length;
        }

        private void AssociatedObjectOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isFocused)
            {
                return;
            }

            _isFocused = true;

            AssociatedObject.SelectAll();
            SetNormalState();
        }

        private void AssociatedObjectOnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _isFocused = false;

            TryParseAssociatedObjectText();
        }

        private void TryParseAssociatedObjectText()
        {
            // Clears any earlier invalid state before judging the new text.
            SetNormalState();

            string text = AssociatedObject.Text;
            if (string.IsNullOrWhiteSpace(text))
            {
                // Blank or whitespace-only text means no date rather than an error.
                Date = null;
                return;
            }

            bool parsed = TryParseDate(text, out DateTime date);
            // ValidateDate runs on DateTime.MinValue even when parsing failed, but that result is
            // ignored because parsed is false.
            bool validateDate = ValidateDate(date);

            if (!parsed || !validateDate)
            {
                SetInvalidState();
                return;
            }

            Date = date;
        }

        /// <summary>
        /// Tries the current culture first and the invariant culture second, so text in the
        /// invariant format is still accepted when the local format fails.
        /// </summary>
        private static bool TryParseDate(string text, out DateTime date)
        {
            date = DateTime.MinValue;

            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;

            bool parsed = DateTime.TryParse(text, currentCulture, DateStyles, out var parsedDate) ||
                          DateTime.TryParse(text, invariantCulture, DateStyles, out parsedDate);

            if (!parsed)
            {
                return false;
            }

            date = parsedDate;
            return true;
        }

        private bool ValidateDate(DateTime date)
        {
            // A date is valid only when no restricted range contains it.
            return GetRestrictedRanges()
                .All(r => !CheckIfDateIsInRange(date, r));
        }

        private static bool CheckIfDateIsInRange(DateTime date, CalendarDateRange range)
        {
            // Times are dropped from the bounds, so each range covers whole days at both ends.
            DateTime start = range.Start.Date,
                     end   = range.End.Date;

            // MinValue and MaxValue mark an open end; a range open at both ends blocks every date.
            if (start == DateTime.MinValue && end == DateTime.MaxValue)
            {
                return true;
            }
            
            if (start == DateTime.MinValue)
            {
                return date <= end;
            }
            
            // Bounds are inclusive. With the default ranges, January 1 of Y-100 and January 1 of
            // Y+100 are themselves rejected, so only dates strictly between them pass.
            if (end == DateTime.MaxValue)
            {
                return date >= range.Start;
            }

            return date >= start && date <= end;
        }

        private IReadOnlyCollection<CalendarDateRange> GetRestrictedRanges()
        {
            // A non-empty BlackoutDates collection replaces the default ranges rather than adding
            // to them.
            if (BlackoutDates != null && BlackoutDates.Count != 0)
            {
                return BlackoutDates;
            }

            return new[]
            {
                new CalendarDateRange(DateTime.MinValue, DefaultMinDate),
                new CalendarDateRange(DefaultMaxDate, DateTime.MaxValue)
            };
        }

        private void SetNormalState()
        {
            SetState(NormalTextBoxStyle, NormalFeedbackElementStyle);
        }

        private void SetInvalidState()
        {
            SetState(InvalidTextBoxStyle, InvalidFeedbackElementStyle);
        }

        private void SetState(Style textBoxStyle, Style feedbackElementStyle)
        {
            // The style is assigned even when null, in which case the TextBox falls back to its
            // implicit or theme style.
            AssociatedObject.Style = textBoxStyle;

            // The feedback element is optional; without it only the TextBox style changes.
            if (FeedbackElement != null)
            {
                FeedbackElement.Style = feedbackElementStyle;
            }
        }

        private static DateTime GetMinDate()
        {
            int year = DateTime.Now.Year - DefaultDateRange;
            return new DateTime(year, 1, 1);
        }

        private static DateTime GetMaxDate()
        {
            int year = DateTime.Now.Year + DefaultDateRange;
            return new DateTime(year, 1, 1);
        }
    }
}

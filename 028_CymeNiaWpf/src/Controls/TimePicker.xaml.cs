/*
 * A text box paired with a popup grid of preset times, both kept in step with SelectedTime, which
 * binds two-way by default. Typed text is parsed on Escape or Return, on keyboard focus loss and
 * on LostFocus. A successful parse sets SelectedTime; a failed one applies the invalid styles and
 * leaves SelectedTime unchanged. Picking a grid item sets SelectedTime and leaves only that item
 * selected. A change to SelectedTime writes formatted text back to the text box, or is held in
 * _newTime until the template supplies the text box. A mouse press inside the popup sets a flag so
 * the LostFocus that follows neither parses nor closes the popup.
 */
using CymeNia.Common.DateTimeFormatting;
using CymeNia.Common.Extensions;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CymeNia.Wpf.Controls
{
    [TemplatePart(Name = TextBoxTemplatePartName, Type = typeof(TextBox))]
    [TemplatePart(Name = ToggleButtonTemplatePartName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PopupTemplatePartName, Type = typeof(Popup))]
    [TemplatePart(Name = GridTemplatePartName, Type = typeof(Grid))]
    public class TimePicker : Control
    {
        private const string TextBoxTemplatePartName = "PART_TextBox";
        private const string ToggleButtonTemplatePartName = "PART_OpenButton";
        private const string PopupTemplatePartName = "PART_Popup";
        private const string GridTemplatePartName = "PART_Grid";
        private const string BorderTemplatePartName = "PART_Border";
        
        private const int ColumnsCount = 4;
        /// <summary>
        /// Four columns of six rows give 4 × 6 = 24 items. Stepped by TimeInterval from StartTime
        /// they run 00:00 to 23:00.
        /// </summary>
        private const int RowsCount = ColumnsCount + 2;
        //on template parts
        private TextBox _textBoxPart;
        private ButtonBase _openButtonPart;
        private Popup _popupPart;
        private Grid _gridPart;
        private Border _borderPart;

        /// <summary>
        /// Set by a press in the popup and cleared by the next LostFocus, so exactly one LostFocus
        /// is skipped.
        /// </summary>
        private bool _shouldIgnoreLostFocus;
        /// <summary>
        /// Holds a SelectedTime change that arrived before the text box part existed;
        /// OnApplyTemplate replays it.
        /// </summary>
        private TimeSpan? _newTime;
        /// <summary>
        /// False until the first mouse-up after focus, which selects all text. Escape, Return and
        /// keyboard focus loss reset it, so the next click selects all again.
        /// </summary>
        private bool _isTextBoxFocused;

        private static readonly TimeSpan StartTime = TimeSpan.Zero;
        private static readonly TimeSpan TimeInterval = TimeSpan.FromHours(1);

        public TimeSpan? SelectedTime
        {
            get { return (TimeSpan?)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        public Style TimeItemStyle
        {
            get { return (Style)GetValue(TimeItemStyleProperty); }
            set { SetValue(TimeItemStyleProperty, value); }
        }

        public Style PopupStyle
        {
            get { return (Style)GetValue(PopupStyleProperty); }
            set { SetValue(PopupStyleProperty, value); }
        }

        public Style PopupBorderStyle
        {
            get { return (Style)GetValue(PopupBorderStyleProperty); }
            set { SetValue(PopupBorderStyleProperty, value); }
        }

        public Style PopupHeaderStyle
        {
            get { return (Style)GetValue(PopupHeaderStyleProperty); }
            set { SetValue(PopupHeaderStyleProperty, value); }
        }

        public Style OpenButtonStyle
        {
            get { return (Style)GetValue(OpenButtonStyleProperty); }
            set { SetValue(OpenButtonStyleProperty, value); }
        }

        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

        public DateTimeFormat TimeFormat
        {
            get { return (DateTimeFormat)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        public Style NormalTextBoxStyle
        {
            get { return (Style)GetValue(NormalTextBoxStyleProperty); }
            set { SetValue(NormalTextBoxStyleProperty, value); }
        }

        public Style InvalidTextBoxStyle
        {
            get { return (Style)GetValue(InvalidTextBoxStyleProperty); }
            set { SetValue(InvalidTextBoxStyleProperty, value); }
        }

        public Style NormalBorderStyle
        {
            get { return (Style)GetValue(NormalBorderStyleProperty); }
            set { SetValue(NormalBorderStyleProperty, value); }
        }

        public Style InvalidBorderStyle
        {
            get { return (Style)GetValue(InvalidBorderStyleProperty); }
            set { SetValue(InvalidBorderStyleProperty, value); }
        }

        /// <summary>
        /// The change callback is what pushes a new SelectedTime into the text box, whether it came
        /// from a binding, a grid pick or a parse.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register(nameof(SelectedTime), typeof(TimeSpan?), typeof(TimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTimeChanged));

        public static readonly DependencyProperty TimeItemStyleProperty =
            DependencyProperty.Register(nameof(TimeItemStyle), typeof(Style), typeof(TimePicker));

        public static readonly DependencyProperty PopupStyleProperty =
            DependencyProperty.Register(nameof(PopupStyle), typeof(Style), typeof(TimePicker));

        public static readonly DependencyProperty PopupBorderStyleProperty =
            DependencyProperty.Register(nameof(PopupBorderStyle), typeof(Style), typeof(TimePicker));

        public static readonly DependencyProperty PopupHeaderStyleProperty =
            DependencyProperty.Register(nameof(PopupHeaderStyle), typeof(Style), typeof(TimePicker));

        public static readonly DependencyProperty OpenButtonStyleProperty =
            DependencyProperty.Register(nameof(OpenButtonStyle), typeof(Style), typeof(TimePicker));

        public static readonly DependencyProperty TextBoxStyleProperty =
            DependencyProperty.Register(nameof(TextBoxStyle), typeof(Style), typeof(TimePicker));

        /// <summary>
        /// One format serves the text box text, the grid item labels and the comparison in
        /// TryParseTextBoxText.
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty =
            DependencyProperty.Register(nameof(TimeFormat), typeof(DateTimeFormat), typeof(TimePicker), new PropertyMetadata(DateTimeFormat.ShortTime));

        public static readonly DependencyProperty NormalTextBoxStyleProperty =
            DependencyProperty.Register(nameof(NormalTextBoxStyle), typeof(Style), typeof(TimePicker));

        public static readonly DependencyProperty InvalidTextBoxStyleProperty =
            DependencyProperty.Register(nameof(InvalidTextBoxStyle), typeof(Style), typeof(TimePicker));

        public static readonly DependencyProperty NormalBorderStyleProperty =
            DependencyProperty.Register(nameof(NormalBorderStyle), typeof(Style), typeof(TimePicker));

        public static readonly DependencyProperty InvalidBorderStyleProperty =
            DependencyProperty.Register(nameof(InvalidBorderStyle), typeof(Style), typeof(TimePicker));

        public TimePicker()
        {
            LostFocus += OnLostFocus;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Only a pending non-null time is replayed here. A pending null leaves the text box
            // with whatever text the template gave it.
            _textBoxPart = GetTemplateChild(TextBoxTemplatePartName) as TextBox;
            if (_textBoxPart != null && _newTime.HasValue)
            {
                SetNewTime(_newTime);
                _newTime = null;
            }

            _openButtonPart = GetTemplateChild(ToggleButtonTemplatePartName) as ButtonBase;
            if (_openButtonPart != null)
            {
                _openButtonPart.Click += OpenButtonPartOnClick;
            }

            _popupPart = GetTemplateChild(PopupTemplatePartName) as Popup;
            if (_popupPart != null)
            {
                _popupPart.PreviewMouseDown += PopupPartOnPreviewMouseDown;
            }

            _gridPart = GetTemplateChild(GridTemplatePartName) as Grid;
            if (_gridPart != null)
            {
                _gridPart.MouseMove += GridPartOnMouseMove;
            }

            _borderPart = GetTemplateChild(BorderTemplatePartName) as Border;
            // Starts in the normal styles before the grid items are built.
            SetNormalState();
            
            // The grid is rebuilt on each template application. TimeItemStyle and TimeFormat are
            // read only here for items, as neither property has a change callback.
            InitializeTimeItems();
        }

        /// <summary>
        /// Only Escape and Return act, and both close the popup and parse the text; Escape does not
        /// revert it. The popup and text box parts are used without null checks, so the template
        /// must provide them.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key != Key.Escape && e.Key != Key.Return)
            {
                return;
            }

            _popupPart.IsOpen = false;
            _isTextBoxFocused = false;
            TryParseTextBoxText();
            // Parsing can rewrite the text through SelectedTime, so the caret is moved to the new
            // end.
            _textBoxPart.CaretIndex = _textBoxPart.Text.Length;

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Only the first mouse-up after focus selects all text and clears the invalid styles.
        /// Later mouse-ups return before reaching base until _isTextBoxFocused is reset.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (_isTextBoxFocused)
            {
                return;
            }

            _isTextBoxFocused = true;
            _textBoxPart.SelectAll();
            SetNormalState();

            base.OnPreviewMouseUp(e);
        }

        /// <summary>
        /// Parses when keyboard focus leaves anywhere inside the control, since the preview event
        /// tunnels through it.
        /// </summary>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            _isTextBoxFocused = false;
            TryParseTextBoxText();

            base.OnPreviewLostKeyboardFocus(e);
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (TimePicker)d;
            var newTime = (TimeSpan?)e.NewValue;
            control.OnSelectedTimeChanged(newTime);
        }

        /// <summary>
        /// Before the template is applied there is no text box to write to, so the value is parked
        /// in _newTime.
        /// </summary>
        private void OnSelectedTimeChanged(TimeSpan? newTime)
        {
            if (_textBoxPart == null)
            {
                _newTime = newTime;
                return;
            }

            SetNewTime(newTime);
        }

        /// <summary>
        /// LostFocus is routed, so it also arrives when a child loses focus. The flag is cleared in
        /// every case, so only one LostFocus is ignored per popup press.
        /// </summary>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!_shouldIgnoreLostFocus)
            {
                TryParseTextBoxText();
                _popupPart.IsOpen = false;
            }

            _shouldIgnoreLostFocus = false;
        }

        private void OpenButtonPartOnClick(object sender, RoutedEventArgs e)
        {
            _popupPart.IsOpen = !_popupPart.IsOpen;
        }

        private void PopupPartOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _shouldIgnoreLostFocus = true;
        }

        /// <summary>
        /// Text equal to the formatted SelectedTime means nothing was edited, so it returns without
        /// touching styles or SelectedTime. For example, a null SelectedTime with empty text stops
        /// here.
        /// </summary>
        private void TryParseTextBoxText()
        {
            var inputTimeText = _textBoxPart.Text;
            var selectedTimeText = GetFormattedTime(SelectedTime);
            if (inputTimeText == selectedTimeText)
            {
                return;
            }

            // Clears any earlier invalid styles before the new text is judged.
            SetNormalState();
            if (string.IsNullOrWhiteSpace(inputTimeText))
            {
                // Empty or whitespace text clears the text, all grid selection and SelectedTime.
                SelectedTime = null;
                // If SelectedTime was already null, the assignment above fires no change callback.
                // This direct call still clears the text (for example, "  ") and every grid
                // selection.
                SetNewTime(null);
                return;
            }

            TimeSpan time;
            if (!TryParseText(inputTimeText, out time))
            {
                // The typed text stays as entered and SelectedTime keeps its old value.
                SetInvalidState();
                return;
            }

            // A value equal to the current SelectedTime fires no change callback, so the text then
            // stays as typed rather than being reformatted.
            SelectedTime = time;
        }

        private void SetNormalState()
        {
            SetState(NormalTextBoxStyle, NormalBorderStyle);
        }

        private void SetInvalidState()
        {
            SetState(InvalidTextBoxStyle, InvalidBorderStyle);
        }

        /// <summary>
        /// Each part is styled only when the template supplied it.
        /// </summary>
        private void SetState(Style textBoxStyle, Style borderStyle)
        {
            if (_textBoxPart != null)
            {
                _textBoxPart.Style = textBoxStyle;
            }

            if (_borderPart != null)
            {
                _borderPart.Style = borderStyle;
            }
        }

        /// <summary>
        /// Tries a form with a trailing am or pm first, and otherwise a plain form. Both skip
        /// leading non-digits, take one or two hour digits, then optional one or two minute digits.
        /// Examples: "9:30 pm" gives 21:30, "12:30 am" gives 00:30, "7" gives 07:00, and text with
        /// no digit fails.
        /// </summary>
        private static bool TryParseText(string text, out TimeSpan time)
        {
            time = TimeSpan.Zero;

            var with12HourPlusColonRegex = new Regex(
                @"^[\s\D]*(?<hours>\d{1,2})[\s\D]*((?<minutes>\d{1,2})){0,1}[\s\D]*(?i)(?<ampm>am|pm).*$");
            Match match = with12HourPlusColonRegex.Match(text);
            bool with12HourMode = true;
            if (!match.Success)
            {
                with12HourMode = false;
                var with24HourPlusColonRegex =
                    new Regex(@"^[\s\D]*(?<hours>\d{1,2})[\s\D]*((?<minutes>\d{1,2})){0,1}[\s\D]*.*$");
                match = with24HourPlusColonRegex.Match(text);
                if (!match.Success)
                {
                    return false;
                }
            }

            string hoursString = match.Groups["hours"].ToString();
            string minutesString = match.Groups["minutes"].ToString();
            string amPmString = with12HourMode ? match.Groups["ampm"].ToString().ToLowerInvariant() : string.Empty;

            // The group holds only digits, so int.Parse cannot fail here.
            var hours = int.Parse(hoursString);

            // Handles digits typed without a separator. For "930" the hours group greedily takes
            // "93" and the minutes group takes "0", so this branch makes hours 9 and minutes "30".
            // For "2400" the minutes group is "00", which has two digits, so the input is
            // rejected.
            if (hours > 23)
            {
                if (minutesString.Length == 1)
                {
                    hours = int.Parse(hoursString.Substring(0, 1));

                    minutesString = hoursString.Substring(1) + minutesString;
                }
                else
                {
                    return false;
                }
            }

            if (with12HourMode)
            {
                // A 12-hour input above 12 is rejected, for example "13 pm".
                if (hours > 12)
                {
                    return false;
                }

                // Converts to 24-hour time: "3 pm" becomes 15, "12 pm" stays 12, and "12 am"
                // becomes 0.
                if (amPmString == "pm" && hours != 12)
                {
                    hours += 12;
                }
                else if (amPmString == "am" && hours == 12)
                {
                    hours = 0;
                }
            }

            int minutes = 0;
            if (!string.IsNullOrEmpty(minutesString))
            {
                minutes = int.Parse(minutesString);
            }

            // Minutes can exceed 59 after the split above; "995" becomes hours 9 with minutes "95"
            // and is rejected.
            if (minutes > 59)
            {
                return false;
            }

            time = new TimeSpan(hours, minutes, 0);
            return true;
        }

        /// <summary>
        /// Items fill column by column: column c, row r holds hour c × 6 + r. For example, column
        /// 2, row 3 holds 15:00.
        /// </summary>
        private void InitializeTimeItems()
        {
            if (_gridPart == null)
            {
                return;
            }

            // Clearing first keeps a rebuild from duplicating items or handlers from an earlier
            // template.
            _gridPart.Children.Clear();
            _gridPart.ColumnDefinitions.Clear();
            _gridPart.RowDefinitions.Clear();
            var time = StartTime;
            for (var columnIndex = 0; columnIndex < ColumnsCount; columnIndex++)
            {
                _gridPart.ColumnDefinitions.Add(new ColumnDefinition());
                for (var rowIndex = 0; rowIndex < RowsCount; rowIndex++)
                {
                    _gridPart.RowDefinitions.Add(new RowDefinition());

                    var timeItem = new TimeItem
                    {
                        Time = time,
                        Content = GetFormattedTime(time),
                        Style = TimeItemStyle
                    };

                    timeItem.MouseUp += TimeItemButtonOnMouseUp;
                    timeItem.TouchUp += TimeItemButtonOnTouchUp;

                    Grid.SetColumn(timeItem, columnIndex);
                    Grid.SetRow(timeItem, rowIndex);

                    _gridPart.Children.Add(timeItem);

                    time += TimeInterval;
                }
            }
        }

        /// <summary>
        /// Dragging with the left button held selects whichever item is under the pointer without
        /// closing the popup. The cast assumes the grid holds only TimeItems, as
        /// InitializeTimeItems builds it.
        /// </summary>
        private void GridPartOnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            TimeItem timeItem = _gridPart.Children.Cast<TimeItem>().SingleOrDefault(i => i.IsMouseOver);
            if (timeItem != null)
            {
                SelectTimeItem(timeItem);
            }
        }

        private void TimeItemButtonOnMouseUp(object sender, RoutedEventArgs e)
        {
            var selectedButton = (TimeItem)sender;
            ClosePopupAndSelectTimeItem(selectedButton);
        }

        private void TimeItemButtonOnTouchUp(object sender, TouchEventArgs e)
        {
            var selectedButton = (TimeItem)sender;
            ClosePopupAndSelectTimeItem(selectedButton);
        }

        /// <summary>
        /// A mouse-up or touch-up ends the pick, so the popup closes before the item is selected.
        /// </summary>
        private void ClosePopupAndSelectTimeItem(TimeItem timeItem)
        {
            _popupPart.IsOpen = false;
            SelectTimeItem(timeItem);
        }

        /// <summary>
        /// Setting SelectedTime writes the formatted text through the change callback, and then
        /// every other item is deselected.
        /// </summary>
        private void SelectTimeItem(TimeItem timeItem)
        {
            timeItem.IsSelected = true;
            SelectedTime = timeItem.Time;
            ClearPreviousSelection(timeItem);
        }

        /// <summary>
        /// A non-null time only writes text and does not touch grid selection; a null time also
        /// deselects every item.
        /// </summary>
        private void SetNewTime(TimeSpan? newTime)
        {
            if (newTime != null)
            {
                _textBoxPart.Text = GetFormattedTime(newTime.Value);
            }
            else
            {
                _textBoxPart.Text = string.Empty;
                ClearPreviousSelection();
            }
        }

        /// <summary>
        /// With the default null argument no item is excluded, so all are deselected.
        /// </summary>
        private void ClearPreviousSelection(TimeItem currentSelectedItem = null)
        {
            _gridPart.Children.Cast<TimeItem>()
                .Where(i => i != currentSelectedItem)
                .ForEach(i => { i.IsSelected = false; });
        }

        private string GetFormattedTime(TimeSpan? value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // The time is added to today's date only so it can be formatted as a DateTime; parsed
            // values never exceed 23:59.
            return DateTimeFormatter.Format(DateTime.Today.Add(value.Value), TimeFormat, true);
        }
    }
}

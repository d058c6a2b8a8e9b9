namespace CymeNia.Wpf.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using CymeNia.Common.Extensions;

    /// <summary>
    /// Drop-down whose list is refiltered on every typed change, with Up/Down wrapping through the
    /// matches, Return committing and Escape reverting. The template must provide all four parts,
    /// because OnApplyTemplate subscribes to each without a null check.
    /// </summary>
    [TemplatePart(Name = TextBoxTemplatePartName, Type = typeof(TextBox))]
    [TemplatePart(Name = SelectorTemplatePartName, Type = typeof(ListBox))]
    [TemplatePart(Name = PopupTemplatePartName, Type = typeof(Popup))]
    [TemplatePart(Name = OpenButtonTemplatePartName, Type = typeof(ButtonBase))]
    public class AutoCompleteDropDown : Control
    {
        /// <summary>
        /// The name of the text box template part.
        /// </summary>
        private const string TextBoxTemplatePartName = "PART_TextBox";

        /// <summary>
        /// The name of the selector template part.
        /// </summary>
        private const string SelectorTemplatePartName = "PART_Selector";

        /// <summary>
        /// The name of the popup template part.
        /// </summary>
        private const string PopupTemplatePartName = "PART_Popup";

        /// <summary>
        /// The name of the open button template part.
        /// </summary>
        private const string OpenButtonTemplatePartName = "PART_OpenButton";

        /// <summary>
        /// Backing popup part
        /// </summary>
        private Popup _popupPart;

        /// <summary>
        /// Backing selector part
        /// </summary>
        private ListBox _selectorPart;

        /// <summary>
        /// Backing open button part
        /// </summary>
        private ButtonBase _openButtonPart;

        /// <summary>
        /// Backing text box part.
        /// </summary>
        private TextBox _textBoxPart;

        /// <summary>
        /// Backing PropertyInfo path from <see cref="DisplayMemberPath"/> for getting value from bindable object.
        /// </summary>
        private PropertyInfo _info;

        /// <summary>
        /// The value indicating whether text changes of the text box must be ignored or not.
        /// </summary>
        private bool _ignoreTextChanged;

        /// <summary>
        /// The value indicating whether lost focus handling must be ignored or not.
        /// </summary>
        private bool _ignoreLostFocus;

        /// <summary>
        /// The value indicating whether template is applied.
        /// </summary>
        private bool _isTemplateApplied;

        /// <summary>
        /// The selected item when the popup was opened, restored by Escape.
        /// </summary>
        private object _selectedItemBeforeOpen;

        /// <summary>
        /// The DependencyProperty for getting/setting chosen item.
        /// Gets or sets the item chosen in dropDown but not set to <see cref="Text"/> yet
        /// </summary>
        private static readonly DependencyProperty ChosenItemProperty = DependencyProperty.Register(nameof(ChosenItem), typeof(object), typeof(AutoCompleteDropDown), new PropertyMetadata(OnChosenItemPropertyChanged));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="ItemsSource"/>.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(AutoCompleteDropDown), new PropertyMetadata(OnItemsSourcePropertyChanged));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="SelectedItem"/>.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(AutoCompleteDropDown), new PropertyMetadata(OnSelectedItemPropertyChanged));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="DisplayMemberPath"/>.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register(nameof(DisplayMemberPath), typeof(string), typeof(AutoCompleteDropDown));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="ItemContainerStyle"/>.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register(nameof(ItemContainerStyle), typeof(Style), typeof(AutoCompleteDropDown));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="ListBoxStyle"/>.
        /// </summary>
        public static readonly DependencyProperty ListBoxStyleProperty = DependencyProperty.Register(nameof(ListBoxStyle), typeof(Style), typeof(AutoCompleteDropDown));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="TextBoxStyle"/>.
        /// </summary>
        public static readonly DependencyProperty TextBoxStyleProperty = DependencyProperty.Register(nameof(TextBoxStyle), typeof(Style), typeof(AutoCompleteDropDown));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="PopupStyle"/>.
        /// </summary>
        public static readonly DependencyProperty PopupStyleProperty = DependencyProperty.Register(nameof(PopupStyle), typeof(Style), typeof(AutoCompleteDropDown));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="PopupBorderStyle"/>.
        /// </summary>
        public static readonly DependencyProperty PopupBorderStyleProperty = DependencyProperty.Register(nameof(PopupBorderStyle), typeof(Style), typeof(AutoCompleteDropDown));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="OpenButtonStyle"/>.
        /// </summary>
        public static readonly DependencyProperty OpenButtonStyleProperty = DependencyProperty.Register(nameof(OpenButtonStyle), typeof(Style), typeof(AutoCompleteDropDown));

        /// <summary>
        /// The DependencyProperty for getting/setting property <see cref="ShouldUpdateTextOnLostFocus"/>.
        /// </summary>
        public static readonly DependencyProperty ShouldUpdateTextOnLostFocusProperty = DependencyProperty.Register(nameof(ShouldUpdateTextOnLostFocus), typeof(bool), typeof(AutoCompleteDropDown), new PropertyMetadata(true));

        /// <summary>
        /// The DependencyProperty for getting/setting <see cref="Text"/>.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(AutoCompleteDropDown), new PropertyMetadata(null, OnTextChanged));

        /// <summary>
        /// The items shown in the selector.
        /// </summary>
        private readonly ObservableCollection<object> _selectorItems;

        /// <summary>
        /// Gets or sets the item chosen in dropDown but not set to <see cref="Text"/> yet
        /// </summary>
        private object ChosenItem
        {
            get => this.GetValue(ChosenItemProperty);
            set => this.SetValue(ChosenItemProperty, value);
        }

        /// <summary>
        /// Gets or sets the items source. A null source reads as empty.
        /// </summary>
        public IEnumerable ItemsSource
        {
            private get => this.GetValue(ItemsSourceProperty) as IEnumerable ?? Enumerable.Empty<object>();
            set => this.SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        public object SelectedItem
        {
            get => this.GetValue(SelectedItemProperty);
            set => this.SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Gets or sets the path that is used to obtain the <see cref="T:System.String" /> object that represents the <see cref="AutoCompleteDropDown.SelectedItem" /> property.
        /// </summary>
        /// <returns>
        /// The path that is used to get the <see cref="System.String" /> object that represents the <see cref="AutoCompleteDropDown.SelectedItem" /> property. The default is <see cref="F:System.String.Empty" />.
        /// </returns>
        public string DisplayMemberPath
        {
            get
            {
                return this.GetValue(DisplayMemberPathProperty) as string;
            }
            set
            {
                this.SetValue(DisplayMemberPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style used by the elements in the <see cref="ItemsSource"/> collection.
        /// </summary>
        public Style ItemContainerStyle
        {
            get => this.GetValue(ItemContainerStyleProperty) as Style;
            set => this.SetValue(ItemContainerStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets <see cref="Style"/> for <see cref="ListBox"/>.
        /// </summary>
        public Style ListBoxStyle
        {
            get => this.GetValue(ListBoxStyleProperty) as Style;
            set => this.SetValue(ListBoxStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets <see cref="Style"/> for <see cref="TextBox"/>.
        /// </summary>
        public Style TextBoxStyle
        {
            get => this.GetValue(TextBoxStyleProperty) as Style;
            set => this.SetValue(TextBoxStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets <see cref="Style"/> for <see cref="Popup"/>.
        /// </summary>
        public Style PopupStyle
        {
            get => this.GetValue(PopupStyleProperty) as Style;
            set => this.SetValue(PopupStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets <see cref="Style"/> for <see cref="Border"/> inside of <see cref="Popup"/>.
        /// </summary>
        public Style PopupBorderStyle
        {
            get => this.GetValue(PopupBorderStyleProperty) as Style;
            set => this.SetValue(PopupBorderStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets <see cref="Style"/> for <see cref="ButtonBase"/> that is used to open <see cref="Popup"/>.
        /// </summary>
        public Style OpenButtonStyle
        {
            get => this.GetValue(OpenButtonStyleProperty) as Style;
            set => this.SetValue(OpenButtonStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the value indicating whether text must be changed after lost focus.
        /// </summary>
        public bool ShouldUpdateTextOnLostFocus
        {
            get => (bool)this.GetValue(ShouldUpdateTextOnLostFocusProperty);
            set => this.SetValue(ShouldUpdateTextOnLostFocusProperty, value);
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get => this.GetValue(TextProperty) as string;
            set => this.SetValue(TextProperty, value);
        }

        /// <inheritdoc />
        public AutoCompleteDropDown()
        {
            this._selectorItems = new ObservableCollection<object>();
        }

        /// <summary>
        /// Opens <see cref="Popup"/> intentionally.
        /// </summary>
        public void Open()
        {
            if (!this._isTemplateApplied)
            {
                // If popup is opened before template is applied, popup would be useless opened and not clickable
                this.ApplyTemplate();
            }

            this.OpenDropDownAndSelectText();
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._textBoxPart = this.GetTemplateChild(TextBoxTemplatePartName) as TextBox;
            this._selectorPart = this.GetTemplateChild(SelectorTemplatePartName) as ListBox;
            this._popupPart = this.GetTemplateChild(PopupTemplatePartName) as Popup;
            this._openButtonPart = this.GetTemplateChild(OpenButtonTemplatePartName) as ButtonBase;

            this._textBoxPart.LostFocus += this.OnLostFocus;
            this._textBoxPart.GotFocus += TextBoxPartOnGotFocus;
            this._textBoxPart.LostKeyboardFocus += this.OnLostFocus;
            this._textBoxPart.PreviewMouseDown += this.TextBoxPartOnPreviewMouseDown;
            this._textBoxPart.TextChanged += this.TextBoxPartOnTextChanged;
            this._selectorPart.ItemsSource = this._selectorItems;
            this._selectorPart.SelectionChanged += this.SelectorPartOnSelectionChanged;
            this._selectorPart.PreviewMouseDown += this.SelectorPartOnPreviewMouseDown;
            this._openButtonPart.Click += this.OpenButtonPartOnClick;
            this._openButtonPart.LostFocus += this.OnLostFocus;
            this._openButtonPart.LostKeyboardFocus += this.OnLostFocus;

            this._popupPart.Closed += this.PopupPartOnClosed;

            this._isTemplateApplied = true;
        }

        /// <inheritdoc />
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (this._popupPart != null && this._popupPart.IsOpen)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        if (this._selectorPart.HasItems)
                        {
                            // With nothing highlighted, Return takes the first visible match, so
                            // typing a fragment and pressing Return picks the top suggestion.
                            this.ChosenItem = this._selectorPart.SelectedItem ?? this._selectorPart.ItemsSource.Cast<object>().First();
                        }

                        this._popupPart.IsOpen = false;
                        this.RemoveTextBoxFocus();
                        e.Handled = true;
                        break;
                    case Key.Escape:
                        this.SelectedItem = this._selectedItemBeforeOpen;
                        this._popupPart.IsOpen = false;
                        this.UpdateState();
                        e.Handled = true;
                        break;
                    case Key.Down:
                        if (this._selectorPart.HasItems)
                        {
                            // Moving the highlight can write to the text box, and without this
                            // flag that write would refilter the list while it is being walked.
                            this._ignoreTextChanged = true;
                            var currIndex = this._selectorPart.SelectedIndex;
                            var itemCount = this._selectorPart.Items.Count;
                            // Down from the last item, or with nothing selected (index -1 goes to
                            // 0), wraps to the first item.
                            if (currIndex < itemCount - 1)
                            {
                                var item = this._selectorPart.Items.Cast<object>().ElementAt(currIndex + 1);
                                MoveSelectedTo(this._selectorPart, item);
                            }
                            else
                            {
                                var item = this._selectorPart.Items.Cast<object>().First();
                                MoveSelectedTo(this._selectorPart, item);
                            }

                            this._ignoreTextChanged = false;
                        }

                        e.Handled = true;
                        break;
                    case Key.Up:
                        if (this._selectorPart.HasItems)
                        {
                            this._ignoreTextChanged = true;
                            var currIndex = this._selectorPart.SelectedIndex;

                            // Up from the first item, or with nothing selected, wraps to the last
                            // item.
                            if (currIndex > 0)
                            {
                                var item = this._selectorPart.Items.Cast<object>().ElementAt(currIndex - 1);
                                MoveSelectedTo(this._selectorPart, item);
                            }
                            else
                            {
                                var item = this._selectorPart.Items.Cast<object>().Last();
                                MoveSelectedTo(this._selectorPart, item);
                            }

                            this._ignoreTextChanged = false;
                        }

                        e.Handled = true;
                        break;
                }
            }

            // Keys handled above are still passed to the base, which sees Handled set to true.
            base.OnPreviewKeyDown(e);
        }

        private void SelectorPartOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // when selecting an item with mouse, OnLostFocus() would reset the text to SelectedItem,
            // because OnLostFocus() is called before PopupPartOnClosed()
            // need to ignore this case and set it to false in PopupPartOnClosed()
            this._ignoreLostFocus = true;
        }

        private void OpenButtonPartOnClick(object sender, RoutedEventArgs e)
        {
            if (!this._popupPart.IsOpen)
            {
                this.OpenDropDownAndSelectText();
            }
            else
            {
                this._popupPart.IsOpen = false;
            }
        }

        /// <summary>
        /// Commits the chosen item only when the typed text still matches it, ignoring case.
        /// Otherwise the text reverts to SelectedItem unless a mouse pick is pending, in which case
        /// that pending flag is cleared here.
        /// </summary>
        private void PopupPartOnClosed(object sender, EventArgs e)
        {
            if (this.IsItemTextEqualsWithTextBoxText(this.ChosenItem))
            {
                this.SelectedItem = this.ChosenItem;
            }
            else if (!this._ignoreLostFocus)
            {
                if (this.SelectedItem != null)
                {
                    this._ignoreTextChanged = true;
                    this.UpdateState();
                    this._ignoreTextChanged = false;
                }
            }
            else
            {
                this._ignoreLostFocus = false;
            }

            this.RemoveTextBoxFocus();
        }

        /// <summary>
        /// Yielding lets the focus change finish before SelectAll, so the click that gave focus
        /// does not clear the selection straight afterwards.
        /// </summary>
        private static async void TextBoxPartOnGotFocus(object sender, RoutedEventArgs e)
        {
            // this is needed, when process is blocked (highly blocked thread usage by any other process, for example)
            await Task.Yield();
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// Uses the same commit-or-revert rule as PopupPartOnClosed. It is attached to both the
        /// text box and the open button, for both logical and keyboard focus loss, so it can run
        /// several times per focus change.
        /// </summary>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.IsItemTextEqualsWithTextBoxText(this.ChosenItem))
            {
                this.SelectedItem = this.ChosenItem;
            }
            else if (!this._ignoreLostFocus)
            {
                if (this.SelectedItem != null)
                {
                    this._ignoreTextChanged = true;
                    this.UpdateState();
                    this._ignoreTextChanged = false;
                }
            }
            else
            {
                this._ignoreLostFocus = false;
            }

            this._popupPart.IsOpen = false;
        }

        private void TextBoxPartOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.OpenDropDownAndSelectText();
        }

        private void OpenDropDownAndSelectText()
        {
            // An empty filter returns the source unfiltered, so opening always shows every item
            // whatever text is present.
            var filteredItems = this.FilterItemsSource(this.ItemsSource, string.Empty).Cast<object>().ToList();
            // Merge updates the collection already bound to the selector, rather than assigning a
            // new one, so the ListBox keeps its binding.
            this._selectorItems.Merge(filteredItems);
            if (!this._popupPart.IsOpen)
            {
                this._selectedItemBeforeOpen = this.SelectedItem;
            }

            // The popup is opened before the selection move so that item containers exist and
            // ScrollIntoView can reach the item.
            this._popupPart.IsOpen = true;
            MoveSelectedTo(this._selectorPart, this.SelectedItem ?? filteredItems.FirstOrDefault());
            this._textBoxPart.Focus();
            this._textBoxPart.SelectAll();
        }

        private void TextBoxPartOnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this._ignoreTextChanged)
            {
                // The filter is lowercased here and each display string is lowercased in
                // FilterItemsSource, making the match a case-insensitive substring test. For
                // example, "ber" matches "Berlin".
                var filteredItems = this.FilterItemsSource(this.ItemsSource, this._textBoxPart.Text.ToLower()).Cast<object>().ToList();
                this._selectorItems.Merge(filteredItems);
                // New typing cancels a pending mouse pick, so the next focus loss reverts or
                // commits normally.
                this._ignoreLostFocus = false;
            }
        }

        private IEnumerable FilterItemsSource(IEnumerable itemsSource, string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return itemsSource;
            }

            return itemsSource.Cast<object>().Where(i => this.GetDisplayedPropertyValueString(i).ToLower().Contains(filter)).ToList();
        }

        private void SelectorPartOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ChosenItem = this._selectorPart.SelectedItem;
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (AutoCompleteDropDown)d;
            // A null ItemsSource empties the selector items.
            instance._selectorItems.Merge(instance.ItemsSource.Cast<object>().ToList());
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (AutoCompleteDropDown)d;
            // A null item yields an empty string, so clearing SelectedItem also clears Text.
            self.Text = self.GetDisplayedPropertyValueString(e.NewValue);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (AutoCompleteDropDown)d;
            var val = (string)e.NewValue;
            self.OnTextChanged(val);
        }

        private void OnTextChanged(string newValue)
        {
            if (this._textBoxPart != null)
            {
                this._textBoxPart.Text = newValue;
            }
        }

        private bool IsItemTextEqualsWithTextBoxText(object item)
        {
            return item != null && string.Equals(this._textBoxPart.Text, this.GetDisplayedPropertyValueString(item), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Every non-null chosen item, including one reached by arrow keys, is pushed straight into
        /// SelectedItem. A null chosen item leaves SelectedItem unchanged.
        /// </summary>
        private static void OnChosenItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (AutoCompleteDropDown)d;
            if (e.NewValue != null)
            {
                self.SelectedItem = e.NewValue;
            }
        }

        private static void MoveSelectedTo(ListBox selector, object selectedItem)
        {
            if (selector == null)
            {
                return;
            }

            selector.SelectedItem = selectedItem;
            selector.ScrollIntoView(selector.SelectedItem);
            // A container exists only for realized items, so the null check covers virtualized
            // rows that have not been generated.
            var itemToFocusOn = (ListBoxItem)selector.ItemContainerGenerator.ContainerFromItem(selector.SelectedItem);

            if (itemToFocusOn != null)
            {
                itemToFocusOn.IsSelected = true;
            }
        }

        private void RemoveTextBoxFocus()
        {
            // Focus is moved to the nearest focusable ancestor so the text box really loses focus;
            // if none is found, the scope's focused element is set to null.
            Keyboard.ClearFocus();
            var parent = this._textBoxPart.Parent as FrameworkElement;
            while (parent != null && !parent.Focusable)
            {
                parent = parent.Parent as FrameworkElement;
            }

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this._textBoxPart), parent);
        }

        private void UpdateState()
        {
            if (this.ShouldUpdateTextOnLostFocus)
            {
                this.Text = this.GetDisplayedPropertyValueString(this.SelectedItem);
            }
            else
            {
                var text = this._textBoxPart?.Text;
                // With ShouldUpdateTextOnLostFocus off, the first source item becomes selected,
                // then the typed text is put back over the text that selection produced.
                this.SelectedItem = this.ItemsSource.Cast<object>().FirstOrDefault();
                this.Text = text; // source updates after selecting TextBox in View
            }
        }

        private string GetDisplayedPropertyValueString(object item)
        {
            // Using TypeDescriptor is slow, especially on initialization, because there is no caching in ReflectTypeDescriptionProvider.
            if (item != null && this._info == null)
            {
                this._info = item.GetType().GetProperty(this.DisplayMemberPath);
            }

            if (item != null)
            {
                // Throws if DisplayMemberPath names no property on the item type, or if the
                // property value is null.
                return this._info.GetValue(item, null).ToString();
            }

            return string.Empty;
        }
    }
}

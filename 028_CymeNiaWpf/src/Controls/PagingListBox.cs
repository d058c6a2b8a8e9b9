/*
 * A ListBox whose template supplies back and forward buttons that page a UniformWrapPanel items
 * panel vertically. Template parts are fetched in OnApplyTemplate, and the panel is searched for
 * on Loaded. From then on, the panel's ScrollOwner raising ScrollChanged is what refreshes which
 * buttons show. A press on a button calls PageLeft or PageRight on the panel, which moves its
 * offset and in turn raises the scroll change that updates visibility.
 */
using CymeNia.Wpf.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace CymeNia.Wpf.Controls
{
    public class PagingListBox : ListBox
    {
        private const string BackButtonPartName = "PART_BackButton";
        private const string ForwardButtonPartName = "PART_ForwardButton";
        /// <summary>
        /// Stays null when no UniformWrapPanel is found below this control; paging and visibility
        /// updates then do nothing.
        /// </summary>
        private UniformWrapPanel _uniformWrapPanel;
        private Button _backButton;
        private Button _forwardButton;

        public Style BackButtonStyle
        {
            get { return (Style)GetValue(BackButtonStyleProperty); }
            set { SetValue(BackButtonStyleProperty, value); }
        }

        public Style ForwardButtonStyle
        {
            get { return (Style)GetValue(ForwardButtonStyleProperty); }
            set { SetValue(ForwardButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty BackButtonStyleProperty =
            DependencyProperty.Register(nameof(BackButtonStyle), typeof(Style), typeof(PagingListBox));

        public static readonly DependencyProperty ForwardButtonStyleProperty =
            DependencyProperty.Register(nameof(ForwardButtonStyle), typeof(Style), typeof(PagingListBox));
        
        public PagingListBox()
        {
            Loaded += OnLoaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing part gives null and its handler is skipped below. A part of another type
            // makes these direct casts throw InvalidCastException.
            _backButton = (Button)GetTemplateChild(BackButtonPartName);
            _forwardButton = (Button)GetTemplateChild(ForwardButtonPartName);

            if (_backButton != null)
            {
                // Paging happens on the press itself, and the handlers mark the event handled so
                // the ListBox does not also act on that mouse press.
                _backButton.PreviewMouseDown += BackButtonOnClick;
            }

            if (_forwardButton != null)
            {
                _forwardButton.PreviewMouseDown += ForwardButtonOnClick;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The search runs only until the panel is found, so a later Loaded does not attach a
            // second ScrollChanged handler.
            if (_uniformWrapPanel == null)
            {
                TryToFindItemsPanel();
            }

            UpdateButtonsVisibility();
        }

        private void TryToFindItemsPanel()
        {
            _uniformWrapPanel = (UniformWrapPanel)XamlTreeHelper.FindChild(this, c => c is UniformWrapPanel);

            if (_uniformWrapPanel != null)
            {
                // The panel's SetVerticalOffset invalidates scroll info on this same owner, so
                // each page move ends up back in UpdateButtonsVisibility.
                _uniformWrapPanel.ScrollOwner.ScrollChanged += ScrollOwnerOnScrollChanged;
            }
        }

        private void BackButtonOnClick(object sender, RoutedEventArgs e)
        {
            _uniformWrapPanel?.PageLeft();
            e.Handled = true;
        }

        private void ForwardButtonOnClick(object sender, RoutedEventArgs e)
        {
            _uniformWrapPanel?.PageRight();
            e.Handled = true;
        }

        private void ScrollOwnerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateButtonsVisibility();
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps each button's layout space, so the list does not
        /// shift when a button disappears at either end.
        /// </summary>
        private void UpdateButtonsVisibility()
        {
            if (_uniformWrapPanel == null || _backButton == null || _forwardButton == null)
            {
                return;
            }

            _backButton.Visibility = _uniformWrapPanel.CanNavigateBack ? Visibility.Visible : Visibility.Hidden;
            _forwardButton.Visibility = _uniformWrapPanel.CanNavigateForward ? Visibility.Visible : Visibility.Hidden;
        }
    }
}

/*
 * Lets a window show an overlay either itself or through its hosted content. On Loaded it picks
 * one of two nested IOverlayable strategies: if InnerContent implements IOverlayable, calls are
 * forwarded to it; otherwise the window toggles its own OverlayRectangle from the XAML. The
 * window's explicit IOverlayable members only delegate to the chosen strategy, so they must not be
 * called before Loaded. The rectangle's style is also fixed at Loaded, taken from
 * OverlayRectangleStyle or from the default resource.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using CymeNia.Wpf.Infrastructure;

namespace CymeNia.Wpf
{
    public partial class OverlayableWindow : IOverlayable
    {
        /// <summary>
        /// Read only once, in the Loaded handler; a style set later is not applied to
        /// OverlayRectangle.
        /// </summary>
        public static readonly DependencyProperty OverlayRectangleStyleProperty =
            DependencyProperty.Register("OverlayRectangleStyle", typeof(Style), typeof(OverlayableWindow), new PropertyMetadata(null));

        /// <summary>
        /// Its type at Loaded decides which overlay strategy the window uses.
        /// </summary>
        public static readonly DependencyProperty InnerContentProperty = DependencyProperty.Register(
            "InnerContent", typeof(object), typeof(OverlayableWindow), new PropertyMetadata(null));

        private const string DefaultOverlayRectangleStyleKey = "DefaultOverlayRectangleStyle";

        /// <summary>
        /// Null until Loaded runs; chosen once and not replaced if InnerContent changes later.
        /// </summary>
        private IOverlayable _showOverlayStrategy;

        public Style OverlayRectangleStyle
        {
            get { return (Style)GetValue(OverlayRectangleStyleProperty); }
            set { SetValue(OverlayRectangleStyleProperty, value); }
        }

        public object InnerContent
        {
            get { return GetValue(InnerContentProperty); }
            set { SetValue(InnerContentProperty, value); }
        }

        bool IOverlayable.IsShown
        {
            get { return _showOverlayStrategy.IsShown; }
        }

        public OverlayableWindow()
        {
            InitializeComponent();
            Loaded += OverlayableWindowOnLoaded;
        }

        void IOverlayable.ShowOverlay(bool withProgressIndicator, bool isHitTestVisible)
        {
            _showOverlayStrategy.ShowOverlay(withProgressIndicator, isHitTestVisible);
        }

        void IOverlayable.HideOverlay()
        {
            _showOverlayStrategy.HideOverlay();
        }

        /// <summary>
        /// Marks the event handled without calling the base, so a touch manipulation that reaches
        /// its boundary does not produce the default window feedback.
        /// </summary>
        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private void OverlayableWindowOnLoaded(object sender, RoutedEventArgs e)
        {
            if (InnerContent is IOverlayable)
            {
                _showOverlayStrategy = new ShowInnerContentOverlayStrategy(this);
            }
            else
            {
                _showOverlayStrategy = new ShowOwnOverlayStrategy(this);
            }

            // The resource lookup is used only when no style was set on OverlayRectangleStyle.
            OverlayRectangle.Style = OverlayRectangleStyle ?? (Style)Resources[DefaultOverlayRectangleStyleKey];
        }

        private class ShowOwnOverlayStrategy : IOverlayable
        {
            private readonly OverlayableWindow _overlayableWindow;
            
            private Rectangle OverlayRectangle
            {
                get { return _overlayableWindow.OverlayRectangle; }
            }

            bool IOverlayable.IsShown
            {
                get { return OverlayRectangle.Visibility == Visibility.Visible; }
            }

            public ShowOwnOverlayStrategy(OverlayableWindow overlayableWindow)
            {
                _overlayableWindow = overlayableWindow;
            }

            void IOverlayable.ShowOverlay(bool withProgressIndicator, bool isHitTestVisible)
            {
                OverlayRectangle.Visibility = Visibility.Visible;
                // True makes the rectangle take mouse input over the content below it; false lets
                // clicks pass through to that content.
                OverlayRectangle.IsHitTestVisible = isHitTestVisible;
            }

            void IOverlayable.HideOverlay()
            {
                // Hidden keeps the rectangle in layout while IsShown reports false; hit testing
                // goes back to its default of true.
                OverlayRectangle.Visibility = Visibility.Hidden;
                OverlayRectangle.IsHitTestVisible = true;
            }
        }

        private class ShowInnerContentOverlayStrategy : IOverlayable
        {
            private readonly OverlayableWindow _overlayableWindow;
         
            private IOverlayable OverlayableInnerContent
            {
                // Casts on every access, so InnerContent must still implement IOverlayable
                // whenever an overlay member is called.
                get { return (IOverlayable)_overlayableWindow.InnerContent; }
            }

            bool IOverlayable.IsShown
            {
                get { return OverlayableInnerContent.IsShown; }
            }

            public ShowInnerContentOverlayStrategy(OverlayableWindow overlayableWindow)
            {
                _overlayableWindow = overlayableWindow;
            }

            void IOverlayable.ShowOverlay(bool withProgressIndicator, bool isHitTestVisible)
            {
                OverlayableInnerContent.ShowOverlay(withProgressIndicator, isHitTestVisible);
            }

            void IOverlayable.HideOverlay()
            {
                OverlayableInnerContent.HideOverlay();
            }
        }
    }
}

namespace CymeNia.Wpf.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// Provides a Behavior to make the HtmlSource set to the WebBrowser. Example
    /// <code>
    /// &lt;WebBrowser xmlns:interactions=&quot;clr-namespace:Microsoft.Xaml.Behaviors.Interactions;assembly=Microsoft.Xaml.Behaviors&quot;
    ///      xmlns:behaviors=&quot;clr-namespace:CymeNia.Wpf.Behaviors;assembly=CymeNia.Wpf&quot;&gt;
    ///      &lt;interactions:Interaction.Behaviors&gt;
    ///        &lt;behaviors:HtmlSourceWebBrowserBehavior HtmlSource=&quot;{Binding HtmlContent}&quot; /&gt;
    ///      &lt;/interactions:Interaction.Behaviors&gt;
    ///&lt;/WebBrowser&gt;
    /// </code>
    /// </summary>
    public sealed class HtmlSourceWebBrowserBehavior : Behavior<WebBrowser>
    {
        /// <summary>
        ///  Provides a <see cref="DependencyProperty" /> to represent <see cref="HtmlSource" />.
        /// </summary>
        public static readonly DependencyProperty HtmlSourceProperty = DependencyProperty.Register(
            nameof(HtmlSource),
            typeof(string),
            typeof(HtmlSourceWebBrowserBehavior),
            new PropertyMetadata(default(string), OnHtmlSourceChanged));

        /// <summary>
        /// Provides a HtmlSource that contains the Html Content.
        /// </summary>
        public string HtmlSource
        {
            get { return (string)GetValue(HtmlSourceProperty); }
            set { SetValue(HtmlSourceProperty, value); }
        }

        /// <summary>
        /// Every change replaces the whole displayed document. Nothing is merged with the previous
        /// content.
        /// </summary>
        private static void OnHtmlSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (HtmlSourceWebBrowserBehavior)d;
            if (self.AssociatedObject == null)
            {
                return;
            }

            // A null value clears the browser by loading the empty about:blank page, rather than
            // passing null to NavigateToString.
            if (e.NewValue != null)
            {
                // HtmlSource already holds e.NewValue when this callback runs, so either one gives
                // the same string.
                self.AssociatedObject.NavigateToString(self.HtmlSource);
            }
            else
            {
                self.AssociatedObject.Navigate("about:blank");
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (HtmlSource != null)
            {
                AssociatedObject.NavigateToString(HtmlSource);
            }
        }
    }
}

namespace CymeNia.Wpf.Controls
{
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;

    /// <summary>
    /// <see cref="TextBox"/> exposing a plain <see cref="FrameworkElementAutomationPeer"/> instead of the text automation peer,
    /// thus the on-screen keyboard doesn't appear when TextBox input focus changes.
    /// </summary>
    public class SuppressVirtualKeyboardInvocationTextBox : TextBox
    {
        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FrameworkElementAutomationPeer(this);
        }
    }
}

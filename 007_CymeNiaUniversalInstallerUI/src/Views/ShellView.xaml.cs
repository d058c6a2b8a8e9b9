using System.Windows.Controls;

namespace CymeNia.UniversalInstaller.UI.Views
{
    /// <summary>
    /// The main window's content: the regions the pages are navigated into.
    /// </summary>
    public partial class ShellView : UserControl
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}

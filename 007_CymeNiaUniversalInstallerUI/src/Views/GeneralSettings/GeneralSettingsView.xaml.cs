using System.Windows.Controls;

namespace CymeNia.UniversalInstaller.UI.Views.GeneralSettings
{
    /// <summary>
    /// Not an IView: it has no view model of its own and takes the settings page's.
    /// </summary>
    public partial class GeneralSettingsView : UserControl
    {
        public GeneralSettingsView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;
using CymeNia.Wpf;

namespace CymeNia.UniversalInstaller.UI.Views
{
    public partial class SettingsView : UserControl, IView
    {
        /// <summary>
        /// Listed under ContentRegion in RegisterUi; its view model is resolved by type.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}

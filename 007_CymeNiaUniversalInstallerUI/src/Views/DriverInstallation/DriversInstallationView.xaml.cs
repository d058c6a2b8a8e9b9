using System.Windows.Controls;
using CymeNia.Wpf;

namespace CymeNia.UniversalInstaller.UI.Views.DriverInstallation
{
    public partial class DriversInstallationView : UserControl, IView
    {
        /// <summary>
        /// Listed under InstallationRegion in RegisterUi; its view model is resolved by type.
        /// </summary>
        public DriversInstallationView()
        {
            InitializeComponent();
        }
    }
}

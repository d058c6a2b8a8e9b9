using System.Windows.Controls;
using CymeNia.Wpf;

namespace CymeNia.UniversalInstaller.UI.Views.ApplicationInstallation
{
    public partial class ApplicationsInstallationView : UserControl, IView
    {
        /// <summary>
        /// Listed under InstallationRegion in RegisterUi; its view model is resolved by type.
        /// </summary>
        public ApplicationsInstallationView()
        {
            InitializeComponent();
        }
    }
}

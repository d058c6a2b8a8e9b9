using System.Windows.Controls;
using CymeNia.Wpf;

namespace CymeNia.UniversalInstaller.UI.Views.DriverUninstallation
{
    public partial class DriversToUninstallSelectionView : UserControl, IView
    {
        /// <summary>
        /// Listed under ApplicationModificationRegion in RegisterUi; its view model is resolved by
        /// type.
        /// </summary>
        public DriversToUninstallSelectionView()
        {
            InitializeComponent();
        }
    }
}

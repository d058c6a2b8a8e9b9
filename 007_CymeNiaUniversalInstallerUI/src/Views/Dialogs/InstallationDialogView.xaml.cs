using System.Windows;
using System.Windows.Controls;
using Prism.Regions;

using CymeNia.Wpf;
using CymeNia.Wpf.Dialogs;

namespace CymeNia.UniversalInstaller.UI.Views.Dialogs
{
    public partial class InstallationDialogView : UserControl, IDialogView
    {
        /// <summary>
        /// Reuses the main window's region manager, so the main window must already be set when
        /// this dialog is constructed.
        /// </summary>
        public InstallationDialogView()
        {
            InitializeComponent();
            IRegionManager regionManager = RegionManager.GetRegionManager(Application.Current.MainWindow);

            // Remove region, otherwise it conflicts with the RegionAdapterMappings for the InstallationDialogView.
            regionManager.Regions.Remove(UniversalInstallerRegions.InstallationRegion);

            // Set the installation dialog view's region manager (the child region manager will inherit this setting) to the main window's region manager.
            RegionManager.SetRegionManager(InstallationContentControl, regionManager);
            // Applies the new region manager assignment now so the content control's region is
            // registered before navigation.
            RegionManager.UpdateRegions();
        }

        #region IDialogView implementation

        /// <summary>
        /// Explicit implementation forwards to the control's own DataContext, so bindings see
        /// whatever the dialog service assigns.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        #endregion
    }
}

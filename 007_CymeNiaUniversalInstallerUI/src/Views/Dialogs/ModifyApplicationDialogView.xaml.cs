using System.Windows;
using System.Windows.Controls;
using Prism.Regions;
using CymeNia.Wpf.Dialogs;

namespace CymeNia.UniversalInstaller.UI.Views.Dialogs
{
    /// <summary>
    /// Hosts ApplicationModificationRegion in the main window's region manager, as
    /// InstallationDialogView does with InstallationRegion.
    /// </summary>
    public partial class ModifyApplicationDialogView : UserControl, IDialogView
    {
        public ModifyApplicationDialogView()
        {
            InitializeComponent();
            IRegionManager regionManager = RegionManager.GetRegionManager(Application.Current.MainWindow);
            // Removes the region left over from an earlier showing, so this control can register
            // it again under the same name.
            regionManager.Regions.Remove(UniversalInstallerRegions.ApplicationModificationRegion);
            RegionManager.SetRegionManager(ApplicationModificationContentControl, regionManager);
            // Creates the region now, so navigation into it works as soon as the dialog opens.
            RegionManager.UpdateRegions();
        }
    }
}

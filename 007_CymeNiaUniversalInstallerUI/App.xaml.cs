using System.Windows;
using CymeNia.Common.SingleApplication;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.Views;
using CymeNia.Wpf;
using CymeNia.Wpf.Prism;
using Prism.Regions;
using Unity;

namespace CymeNia.UniversalInstaller.UI
{
    /// <summary>
    /// The program's start: one instance per machine, the splash window while the composition root
    /// builds the container and restores the session, then the main window with the applications
    /// page in ContentRegion.
    /// </summary>
    public partial class App : Application
    {
        private const string SingleInstanceName = "CymeNia.UniversalInstaller";

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // 012 has no channel between instances: a second start closes the running one and goes
            // on with its own arguments as a new request.
            var isSecondStart = !SingleInstancePerMachineApp.TryInitializeInstance(SingleInstanceName);
            if (isSecondStart)
            {
                SingleInstancePerMachineApp.CloseAnotherInstance();
            }

            var splashWindow = new SplashWindow();
            splashWindow.Show();

            var regionManager = new RegionManager();
            var compositionRoot = new CompositionRoot();
            compositionRoot.RegisterUi(regionManager);
            await compositionRoot.StartAsync();
            if (isSecondStart)
            {
                compositionRoot.Container.Resolve<IDriverInstallationRequestService>().OnNewRequestReceived(e.Args);
            }

            var mainWindow = new OverlayableWindow
            {
                Title = UniversalInstallerResources.CymeNiaUniversalInstaller,
                Width = 1024,
                Height = 720,
                InnerContent = new ShellView()
            };
            RegionManager.SetRegionManager(mainWindow, regionManager);
            // The regions of the shell find the region manager once the window's tree is built.
            mainWindow.Loaded += (sender, args) =>
            {
                RegionManager.UpdateRegions();
                NavigationServiceContext.Current.Navigate(UniversalInstallerRegions.ContentRegion, UniversalInstallerViews.ApplicationsSelectionView);
            };

            MainWindow = mainWindow;
            mainWindow.Show();
            splashWindow.Close();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            SingleInstancePerMachineApp.Dispose();
            base.OnExit(e);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.RegistryManagement;
using CymeNia.Tests.Foundation.Services;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI;
using CymeNia.UniversalInstaller.UI.ViewModels;
using CymeNia.UniversalInstaller.UI.ViewModels.Dialogs;
using Prism.Regions;
using Xunit;

namespace CymeNia.Tests.UI
{
    /// <summary>
    /// The applications page over the product API of the stand-in server.
    /// </summary>
    public sealed class ApplicationsPageTests : IDisposable
    {
        private readonly UiServices _services = new UiServices();

        public ApplicationsPageTests()
        {
            _services.OfferApplications();
        }

        public void Dispose() => _services.Dispose();

        [Fact]
        public async Task PageListsTheOfferedApplicationsInOrderAndInstallNeedsOneMarked()
        {
            var page = await OpenPageAsync();
            var applications = page.Applications.ToList();

            // KeyLink has no current version and "Other" is not supported.
            Assert.Equal(new[] { "ConciergeLink", "Connector", "Time Tracker" }, applications.Select(a => a.Name));
            Assert.Equal(new[] { "2.1.0", "5.1.0", "2.0.0" }, applications.Select(a => a.Version));
            Assert.All(applications, a => Assert.False(a.IsInstalled || a.AllowToModify));
            Assert.Equal(new[] { "view Application Selection" }, _services.Tracked);
            Assert.False(page.InstallCommand.CanExecute(null));

            applications[1].AddToInstallationCommand.Execute(null);
            Assert.Equal(1, page.MarkedAppsCount);
            Assert.True(page.InstallCommand.CanExecute(null));
            applications[2].AddToInstallationCommand.Execute(null);
            applications[2].AddToInstallationCommand.Execute(null);
            Assert.Equal(2, page.MarkedAppsCount);

            applications[1].RemoveFromInstallationCommand.Execute(null);
            applications[2].RemoveFromInstallationCommand.Execute(null);
            Assert.Equal(0, page.MarkedAppsCount);
            Assert.False(page.InstallCommand.CanExecute(null));
        }

        [Fact]
        public async Task FailedLoadShowsTheErrorAndIsRetriedOnTheNextVisit()
        {
            var page = _services.Resolve<ApplicationsSelectionViewModel>();

            // Not signed in: the product API refuses.
            page.OnNavigatedTo(new NavigationContext(null));
            await UiServices.WaitUntil(() => page.ShouldShowError);

            Assert.True(page.ShouldShowError);
            Assert.Empty(page.Applications);

            await _services.SignInAsync();
            page.OnNavigatedTo(new NavigationContext(null));
            await UiServices.WaitUntil(() => page.Applications.Any());

            Assert.False(page.ShouldShowError);
            Assert.Equal(3, page.Applications.Count());
        }

        [Fact]
        public async Task InstallProposesTheMissingDependencyAndOpensTheInstallationWithBoth()
        {
            var page = await OpenPageAsync();
            var timeTracker = page.Applications.Single(a => a.Name == "Time Tracker");
            page.Applications.Single(a => a.Name == "Connector").IsMarkedToInstall = true;
            _services.Dialogs.Answers.Enqueue(ConfirmationResult.Confirmed);

            page.InstallCommand.Execute(null);
            await UiServices.WaitUntil(() => _services.Dialogs.Shown.Count == 2 && page.MarkedAppsCount == 0 && !page.IsLoadingApplications);

            var (question, message) = _services.Dialogs.Shown[0];
            Assert.Equal(UniversalInstallerViews.ConfirmationDialogView, question);
            Assert.Equal(string.Format(UniversalInstallerResources.InstallationDependencyMessage, "Connector", "Time Tracker"), message);
            Assert.True(timeTracker.IsMarkedToInstall);
            var (installation, applications) = _services.Dialogs.Shown[1];
            Assert.Equal(UniversalInstallerViews.InstallationDialogView, installation);
            Assert.Equal(new[] { "Connector", "Time Tracker" }, ((IEnumerable<IApplicationController>)applications).Select(a => a.Name));
            Assert.Equal(new[] { "Install Application Connector", "Install Application Time Tracker" }, _services.Tracked.Skip(1).Take(2));
            // The list is loaded again after the installation dialog closes.
            Assert.DoesNotContain(timeTracker, page.Applications);
        }

        [Fact]
        public async Task UninstalledApplicationDisablesItsUninstallAndModifyCommands()
        {
            var registryEditor = _services.Resolve<IRegistryEditor>();
            FoundationServices.MarkConnectorInstalled(registryEditor, "5.1.0");
            var connector = (await OpenPageAsync()).Applications.Single(a => a.Name == "Connector");
            Assert.True(connector.UninstallCommand.CanExecute(null) && connector.ModifyCommand.CanExecute(null));
            var requeried = new List<string>();
            connector.UninstallCommand.CanExecuteChanged += (sender, e) => requeried.Add("Uninstall");
            connector.ModifyCommand.CanExecuteChanged += (sender, e) => requeried.Add("Modify");

            // The uninstall dialog stands in for the uninstaller, which removes the key.
            registryEditor.DeleteRegistryKey(FoundationServices.ConnectorKey);
            _services.Dialogs.Answers.Enqueue(ConfirmationResult.Confirmed);
            connector.UninstallCommand.Execute(null);
            await UiServices.WaitUntil(() => requeried.Count == 2);

            Assert.Equal(new[] { UniversalInstallerViews.ConfirmationDialogView, UniversalInstallerViews.UninstallDialogView }, _services.Dialogs.Shown.Select(d => d.Name));
            Assert.Equal(new[] { "Uninstall", "Modify" }, requeried);
            Assert.False(connector.UninstallCommand.CanExecute(null) || connector.ModifyCommand.CanExecute(null));
        }

        [Fact]
        public async Task DeclinedDependencyDropsTheSelectionAndAMarkedDependencyIsNotAskedFor()
        {
            var page = await OpenPageAsync();
            var connector = page.Applications.Single(a => a.Name == "Connector");
            var conciergeLink = page.Applications.Single(a => a.Name == "ConciergeLink");
            connector.IsMarkedToInstall = true;
            conciergeLink.IsMarkedToInstall = true;
            _services.Dialogs.Answers.Enqueue(ConfirmationResult.Rejected);

            page.InstallCommand.Execute(null);
            await UiServices.WaitUntil(() => !connector.IsMarkedToInstall);

            Assert.False(connector.IsMarkedToInstall || conciergeLink.IsMarkedToInstall);
            Assert.Equal(new[] { UniversalInstallerViews.ConfirmationDialogView }, _services.Dialogs.Shown.Select(d => d.Name));

            page.Applications.Where(a => a.Name != "ConciergeLink").ToList().ForEach(a => a.IsMarkedToInstall = true);
            page.InstallCommand.Execute(null);
            await UiServices.WaitUntil(() => _services.Dialogs.Shown.Count == 2 && page.MarkedAppsCount == 0 && !page.IsLoadingApplications);

            Assert.Equal(UniversalInstallerViews.InstallationDialogView, _services.Dialogs.Shown[1].Name);
        }

        [Fact]
        public async Task WithoutInternetTheUserRetriesOrCancelsAndTheSelectionStays()
        {
            var page = await OpenPageAsync();
            var conciergeLink = page.Applications.Single(a => a.Name == "ConciergeLink");
            conciergeLink.IsMarkedToInstall = true;
            File.Delete(Path.Combine(_services.Server.DataFolder, "files", "ping"));
            _services.Dialogs.Answers.Enqueue(NetworkErrorDialogResult.Retry);
            _services.Dialogs.Answers.Enqueue(NetworkErrorDialogResult.Cancel);

            page.InstallCommand.Execute(null);
            await UiServices.WaitUntil(() => _services.Dialogs.Answers.Count == 0);

            Assert.Equal(new[] { UniversalInstallerViews.NetworkErrorDialogView, UniversalInstallerViews.NetworkErrorDialogView }, _services.Dialogs.Shown.Select(d => d.Name));
            var error = (NetworkErrorDialogParameter)_services.Dialogs.Shown[0].Parameter;
            Assert.Equal(UniversalInstallerResources.InternetConnectionUnavailable, error.ErrorDescription);
            Assert.True(conciergeLink.IsMarkedToInstall);
            Assert.Equal(1, page.MarkedAppsCount);
        }

        private async Task<ApplicationsSelectionViewModel> OpenPageAsync()
        {
            await _services.SignInAsync();
            var page = _services.Resolve<ApplicationsSelectionViewModel>();
            page.OnNavigatedTo(new NavigationContext(null));
            await UiServices.WaitUntil(() => page.Applications.Any());
            return page;
        }
    }
}

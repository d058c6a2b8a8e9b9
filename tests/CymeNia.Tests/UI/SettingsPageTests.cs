/*
 * Tests the settings view model resolved from the full composition root. Choosing a language
 * stores it, and a fresh start of a composition root applies it. Back clears the settings region's
 * history and then goes back. The Need-help dialog validates its form and posts a report to the
 * issue endpoint of the local server. The stored language selection and the thread cultures are
 * cleared or captured before each test and restored after it, because the choice persists and the
 * start changes the current culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CymeNia.Common.Logger;
using CymeNia.Localization;
using CymeNia.Localization.Configuration;
using CymeNia.MantisBT;
using CymeNia.Reporting;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using CymeNia.UniversalInstaller.UI;
using CymeNia.UniversalInstaller.UI.ViewModels;
using CymeNia.UniversalInstaller.UI.ViewModels.Reporting;
using CymeNia.Wpf.Dialogs;
using Newtonsoft.Json.Linq;
using Prism.Regions;
using Xunit;

namespace CymeNia.Tests.UI
{
    /// <summary>
    /// The settings page from the program's composition root: the language chosen there, and the
    /// problem report of its Need-help dialog.
    /// </summary>
    public class SettingsPageTests : IDisposable
    {
        /// <summary>
        /// Captured at construction, before a test changes them, so that Dispose can restore them.
        /// </summary>
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly UiServices _ui = new UiServices();
        private readonly SettingsViewModel _page;
        private bool _isDialogClosed;

        public SettingsPageTests()
        {
            // Cleared before the page is resolved, so the page starts without a stored language
            // choice.
            ClearLanguageSelection();
            _page = _ui.Resolve<SettingsViewModel>();
            // Navigated once with empty parameters before any command is used.
            _page.OnNavigatedTo(new NavigationContext(new NavigationParameters()));
        }

        public void Dispose()
        {
            // The server stops first; then the stored language and the cultures are reset, and the
            // process-wide defaults are set back to null so new threads take the system culture.
            _ui.Dispose();
            ClearLanguageSelection();
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            Thread.CurrentThread.CurrentCulture = _culture;
            CultureInfo.DefaultThreadCurrentUICulture = null;
            CultureInfo.DefaultThreadCurrentCulture = null;
        }

        [Fact]
        public async Task ChosenLanguageIsStoredAndSetUpAtTheNextStart()
        {
            // Single throws unless exactly one supported language has the Japanese name.
            var japanese = _page.LanguageSelector.SupportedLanguages.Single(language => language.Language.Name == LanguageName.Japanese);

            _page.LanguageSelector.SetupLanguage(japanese.Language);

            Assert.Same(japanese, _page.LanguageSelector.SelectedLanguage);
            // TrackedAnalytics records the switch as its action and label joined by a space.
            Assert.Contains("Switch Language 日本語", _ui.Tracked);
            // A new composition root reads the stored choice as it starts, so the UI culture
            // becomes Japanese.
            await new CompositionRoot().StartAsync();
            Assert.Equal("ja", Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);

            _page.BackCommand.Execute(null);

            // Only the last two recorded calls are compared: the settings region's history is
            // cleared, then GoBack is recorded without a region.
            Assert.Equal(new[] { (UniversalInstallerRegions.SettingsRegion, "ClearNavigationHistory"), (null, "GoBack") },
                _ui.Navigation.Calls.Skip(_ui.Navigation.Calls.Count - 2).Select(call => (call.Region, call.Target)));
        }

        [Fact]
        public async Task NeedHelpSendsTheReportWithTheProgramsLog()
        {
            // Names the log archive that the report attaches, which is checked below as
            // UniversalInstallerLogs.zip.
            ApplicationSettings.Set(typeof(ReportingService), "ApplicationLogsArchiveName", "UniversalInstallerLogs");
            // Points the issue client at the local server; the returned path is the file where
            // received issues are written as a JSON array.
            var issues = TestEnvironment.UseMantisBT(_ui.Server);
            // Writes a line to the program's log so that the attached archive can be searched for
            // it.
            LoggerContext.Current.Log("Settings opened.");
            var dialog = OpenNeedHelpDialog();
            FillForm(dialog);

            dialog.SendReportCommand.Execute(null);
            // Sending runs asynchronously, and the dialog's close callback sets the flag once it
            // succeeds.
            await UiServices.WaitUntil(() => _isDialogClosed);

            var issue = JArray.Parse(File.ReadAllText(issues)).Single();
            // The summary carries the building name from the form.
            Assert.Equal("[Report] [Harbour View]", (string)issue["summary"]);
            var log = issue["files"].Single(file => (string)file["name"] == "UniversalInstallerLogs.zip");
            // The attachment content is base64; the archive holds the log under
            // UniversalInstaller.log.
            using (var archive = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)log["content"]))))
            {
                Assert.Contains("Settings opened.", new StreamReader(archive.GetEntry("UniversalInstaller.log").Open()).ReadToEnd());
            }
        }

        [Fact]
        public async Task NeedHelpRefusesAnEmptyFormAndShowsAReportTheServerRefused()
        {
            TestEnvironment.UseMantisBT(_ui.Server);
            var dialog = OpenNeedHelpDialog();

            // An empty form fails validation, so nothing is posted.
            dialog.SendReportCommand.Execute(null);

            Assert.False(dialog.Reporting.Validate());
            Assert.Empty(_ui.Server.ReceivedOn("/api/rest/issues"));

            // With this project id the server refuses the issue, which the dialog is expected to
            // show as an error.
            ApplicationSettings.Set(typeof(MantisBTClient), "ProjectId", 8);
            FillForm(dialog);
            dialog.SendReportCommand.Execute(null);
            await UiServices.WaitUntil(() => dialog.ShouldShowError);

            Assert.True(dialog.ShouldShowError);
            // Exactly one post reached the issues endpoint, and the dialog stays open to show the
            // error.
            Assert.Single(_ui.Server.ReceivedOn("/api/rest/issues"));
            Assert.False(_isDialogClosed);
        }

        /// <summary>
        /// Executing NeedHelp only records a dialog request; the test resolves the dialog view
        /// model itself and hands it the recorded parameter, with a close callback that sets
        /// _isDialogClosed.
        /// </summary>
        private NeedHelpDialogViewModel OpenNeedHelpDialog()
        {
            _page.NeedHelpCommand.Execute(null);
            var shown = _ui.Dialogs.Shown.Single();
            Assert.Equal(UniversalInstallerViews.NeedHelpDialogView, shown.Name);
            var dialog = _ui.Resolve<NeedHelpDialogViewModel>();
            ((IDialogViewModel)dialog).OnShowing(shown.Parameter, () => _isDialogClosed = true, null);
            return dialog;
        }

        private static void FillForm(NeedHelpDialogViewModel dialog)
        {
            // The cast reaches the settable properties behind the Reporting interface; these four
            // fields are enough for validation to pass.
            var form = (ReportingViewModel)dialog.Reporting;
            form.ContactName = "Anna Lee";
            form.ContactEmail = "anna@example.com";
            form.BuildingName = "Harbour View";
            form.IssueToReport = "Setup stops.";
        }

        private static void ClearLanguageSelection()
        {
            // Blanks both the selected and the previous system language and saves at once, so
            // neither the page nor a start finds a stored language.
            var provider = new LocalizationSettingsProvider();
            provider.LocalizationSettings.SelectedApplicationLanguage = string.Empty;
            provider.LocalizationSettings.PreviousSystemLanguage = string.Empty;
            provider.SaveChanges();
        }
    }
}

/*
 * Checks how ApplicationLanguageService picks the UI language from several sources and that it
 * saves its choice. The sources are the stored selection, the previously seen system language, a
 * machine default in the registry, and the thread's UI culture. Store writes the two settings
 * before a service is made, and CreateService sets the thread's UI culture, which the service
 * takes as the system language. The constructor clears the settings before each test. Dispose
 * clears them again, removes the machine default, restores the thread cultures and resets the
 * default thread cultures to null.
 */
using System;
using System.Globalization;
using System.Threading;
using CymeNia.Common.RegistryManagement;
using CymeNia.Localization;
using CymeNia.Localization.Configuration;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.Localization
{
    public class ApplicationLanguageServiceTests : IDisposable
    {
        /// <summary>
        /// The thread cultures are captured at construction so Dispose can put back whatever a test
        /// changed.
        /// </summary>
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly RegistryEditor _registryEditor;

        public ApplicationLanguageServiceTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor = new RegistryEditor();
            Store(string.Empty, string.Empty);
        }

        public void Dispose()
        {
            Store(string.Empty, string.Empty);
            // The machine default would come before the system language, so it must not survive
            // into other tests.
            _registryEditor.DeleteRegistryValue(@"SOFTWARE\CymeNia", "DefaultApplicationsLanguage", RegistryHive.LocalMachine);
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            Thread.CurrentThread.CurrentCulture = _culture;
            CultureInfo.DefaultThreadCurrentUICulture = null;
            CultureInfo.DefaultThreadCurrentCulture = null;
        }

        [Theory]
        [InlineData("", "", "ja-JP", "ja")]           // nothing chosen yet: the system language
        [InlineData("", "", "de-DE", "en")]           // an unsupported system language: the fallback
        [InlineData("ko", "en", "ja-JP", "ko")]       // the user's own choice stays
        [InlineData("en", "en", "ja-JP", "ja")]       // a choice taken from the system follows it
        [InlineData("en", "en", "en-US", "en")]
        public void SetsUpTheLanguageFromTheStoredSelectionAndTheSystem(string selected, string previousSystem, string system, string expected)
        {
            Store(selected, previousSystem);

            CreateService(system).SetUpApplicationLanguage();

            Assert.Equal(expected, Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
            Assert.Equal(expected, new LocalizationSettingsProvider().LocalizationSettings.SelectedApplicationLanguage);
            // The previous system language is stored after a round trip through the converter. The
            // test therefore compares against the converted tag, not the raw culture name.
            Assert.Equal(LanguageToIetfTagConverter.GetIetfLanguageTag(LanguageToIetfTagConverter.GetLanguageByIetfTag(system)),
                new LocalizationSettingsProvider().LocalizationSettings.PreviousSystemLanguage);
        }

        [Fact]
        public void MachineDefaultLanguageComesBeforeTheSystemLanguage()
        {
            // The default is written under the machine hive; although the system language set
            // below is ja-JP, this default must win.
            _registryEditor.SetRegistryValue(@"SOFTWARE\CymeNia", "DefaultApplicationsLanguage", "fr-CA", RegistryHive.LocalMachine);

            CreateService("ja-JP").SetUpApplicationLanguage();

            Assert.Equal("fr-CA", Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
        }

        [Fact]
        public void SwitchingTheLanguageSavesItAndRaisesTheEvent()
        {
            var service = CreateService("en-US");
            service.SetUpApplicationLanguage();
            var raised = 0;
            service.SelectedApplicationLanguageChanged += (sender, e) => raised++;

            var spanish = LanguageToIetfTagConverter.GetLanguageByIetfTag("es");
            Assert.Contains(spanish, service.SupportedLanguages);
            service.SelectedApplicationLanguage = spanish;

            // The event fires once for the single change.
            Assert.Equal(1, raised);
            Assert.Equal("es", new LocalizationSettingsProvider().LocalizationSettings.SelectedApplicationLanguage);
            // A new service reads the saved selection back. Same requires the very instance the
            // converter handed out, not merely an equal language.
            Assert.Same(spanish, CreateService("en-US").SelectedApplicationLanguage);
        }

        private static IApplicationLanguageService CreateService(string systemLanguage)
        {
            // The UI culture is set before the service is built, so the test decides the system
            // language whatever the machine's culture is.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(systemLanguage);
            return new ApplicationLanguageService(
                new ApplicationLanguageManager(),
                new SystemLanguageManager(),
                new ApplicationLanguageConfiguration(new LocalizationSettingsProvider()),
                new DefaultApplicationsLanguageManager(new RegistryEditor()));
        }

        private static void Store(string selected, string previousSystem)
        {
            // A fresh provider is saved each time, so later providers and services read these
            // values from storage.
            var provider = new LocalizationSettingsProvider();
            provider.LocalizationSettings.SelectedApplicationLanguage = selected;
            provider.LocalizationSettings.PreviousSystemLanguage = previousSystem;
            provider.SaveChanges();
        }
    }
}

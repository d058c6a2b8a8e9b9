/*
 * Reports unhandled exceptions from the current AppDomain to Sentry through SharpRaven, tagged
 * with environment, device and user details. Initialize must run exactly once before anything
 * else: it builds the RavenClient with a custom user factory, hooks the unhandled-exception event
 * and sets the fixed tags. UpdateDeviceInfo and UpdateUserInfo then add tags and contact details
 * that later captures carry. Both fail if called before Initialize, because the fields they use
 * are still null. Whether a crash is sent is decided by IsEnabled at the moment it happens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Claims;
using CymeNia.Common.Annotations;
using CymeNia.Common.SystemUtilities;
using CymeNia.Sentry.Configuration;
using CymeNia.Sentry.Interfaces;
using SharpRaven;
using SharpRaven.Data;

namespace CymeNia.Sentry {
    [UsedImplicitly]
    public class SentryClient : ISentryClient {
        private const string ApplicationSentryLogger = "ApplicationSentryLogger";

        private const string OsTagName = "OS";
        private const string AppVersionTagName = "AppVersion";
        private const string LanguageTagName = "Language";
        private const string MachineNameTagName = "MachineName";
        private const string MachineManufacturerTagName = "MachineManufacturer";
        private const string MachineModelTagName = "MachineModel";
        private const string DeviceIdTagName = "DeviceId";
        private const string DeviceNameTagName = "DeviceName";

        private readonly ISentryClientConfiguration _sentryClientConfiguration;
        private readonly IEnvironmentInfoService _environmentInfoService;

        /// <summary>
        /// Both are assigned only in Initialize, and a non-null _ravenClient is what marks the
        /// client as already initialized.
        /// </summary>
        private IRavenClient _ravenClient;
        private Interfaces.ISentryUserFactory _sentryUserFactory;

        public SentryClient(ISentryClientConfiguration sentryClientConfiguration, IEnvironmentInfoService environmentInfoService) {
            _sentryClientConfiguration = sentryClientConfiguration;
            _environmentInfoService = environmentInfoService;
        }

        public void Initialize() {
            if (_ravenClient != null) {
                throw new InvalidOperationException("Sentry client is already initialized.");
            }

            _sentryUserFactory = new SentryUserFactory();
            // The client is built even when IsEnabled is false, because that setting is only
            // consulted in the exception handler.
            _ravenClient = new RavenClient(_sentryClientConfiguration.SentryDsn, sentryUserFactory: _sentryUserFactory);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            _ravenClient.Logger = ApplicationSentryLogger;
            _ravenClient.Release = _environmentInfoService.ApplicationVersion.ToString();
            _ravenClient.Tags[OsTagName] = _environmentInfoService.OperatingSystemFullName;
            _ravenClient.Tags[AppVersionTagName] = _environmentInfoService.ApplicationVersion.ToString();
            CultureInfo cultureInfo = CultureInfo.CurrentUICulture;
            // For an en-US UI culture this gives "English (United States) (eng)".
            _ravenClient.Tags[LanguageTagName] = string.Format("{0} ({1})", cultureInfo.EnglishName, cultureInfo.ThreeLetterISOLanguageName);
            _ravenClient.Tags[MachineNameTagName] = _environmentInfoService.MachineName;
            _ravenClient.Tags[MachineManufacturerTagName] = _environmentInfoService.MachineManufacturer;
            _ravenClient.Tags[MachineModelTagName] = _environmentInfoService.MachineModel;
        }

        public void UpdateDeviceInfo(DeviceInfo deviceInfo) {
            _ravenClient.Tags[DeviceIdTagName] = deviceInfo.DeviceId;
            _ravenClient.Tags[DeviceNameTagName] = deviceInfo.DeviceName;
        }

        /// <summary>
        /// Each claim becomes a tag keyed by its type, so two claims of the same type leave only
        /// the last value. A claim type equal to a fixed tag name such as "OS" replaces that tag.
        /// </summary>
        public void UpdateUserInfo(UserContactInfo userContactInfo, IReadOnlyCollection<Claim> claims) {
            _sentryUserFactory.UpdateUserContactInfo(userContactInfo);

            foreach (var claim in claims) {
                _ravenClient.Tags[claim.Type] = claim.Value;
            }
        }

        /// <summary>
        /// Sends the dying exception as a Fatal event, unless reporting is disabled in
        /// configuration at that moment.
        /// </summary>
        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            if (_sentryClientConfiguration.IsEnabled) {
                SendFatal((Exception)e.ExceptionObject);
            }
        }

        private void SendFatal(Exception exception) {
            var sentryEvent = CreateFrom(exception, ErrorLevel.Fatal);
            _ravenClient.Capture(sentryEvent);
        }

        private static SentryEvent CreateFrom(Exception exception, ErrorLevel errorLevel) {
            return new SentryEvent(exception) {
                Level = errorLevel
            };
        }
    }
}

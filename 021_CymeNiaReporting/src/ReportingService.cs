/*
 * Connects the reporting providers to the Sentry and MantisBT clients. InitializeAsync prepares
 * the device provider, starts the Sentry client and pushes device and user details to it. It then
 * subscribes to change events so that later changes are pushed too. Sending a report is a separate
 * path: it converts the report's attachments and posts the subject, message and attachments to
 * MantisBT, returning the client's success flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.MantisBT;
using CymeNia.Reporting.DeviceInfoProviders;
using CymeNia.Reporting.Interfaces;
using CymeNia.Sentry;
using CymeNia.Sentry.Interfaces;
using DeviceInfo = CymeNia.Sentry.DeviceInfo;
using SentryUserContactInfo = CymeNia.Sentry.UserContactInfo;

namespace CymeNia.Reporting
{
    /// <summary>
    /// Represents a library service for sending report.
    /// </summary>
    [UsedImplicitly]
    public class ReportingService : IReportingService
    {
        private readonly IMantisBTClient _mantisBTClient;
        private readonly ISentryClient _sentryClient;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IUserInfoProvider _userInfoProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportingService"/> class.
        /// </summary>
        /// <param name="mantisBtClient">MantisBT client.</param>
        /// <param name="sentryClient">Sentry client.</param>
        /// <param name="deviceInfoProvider">Device info provider.</param>
        /// <param name="userInfoProvider">User info provider.</param>
        public ReportingService(IMantisBTClient mantisBtClient, ISentryClient sentryClient, IDeviceInfoProvider deviceInfoProvider, IUserInfoProvider userInfoProvider)
        {
            _mantisBTClient = mantisBtClient;
            _sentryClient = sentryClient;
            _deviceInfoProvider = deviceInfoProvider;
            _userInfoProvider = userInfoProvider;
        }

        #region IReportingService implementation

        /// <inheritdoc />
        public async Task InitializeAsync()
        {
            // The device provider is initialized before anything reads a device id or name from
            // it; ConfigureAwait(false) lets the remaining steps resume without the captured
            // synchronization context.
            await _deviceInfoProvider.InitializeAsync().ConfigureAwait(false);

            // Sentry is initialized before any of its update calls; device and user details are
            // sent from here only for a registered device.
            await InitializeSentryClientAsync();
            // Runs for registered and unregistered devices alike, so user details reach Sentry
            // either way; for a registered device they are sent a second time.
            UpdateUserContractInfo();

            // Subscribing last means the handlers only fire after the initial push; each call to
            // InitializeAsync adds another subscription.
            _deviceInfoProvider.DeviceInfoChanged += DeviceInfoProviderOnDeviceInfoChanged;
            _userInfoProvider.UserInfoChanged += UserInfoProviderOnUserInfoChanged;
        }

        /// <inheritdoc />
        public async Task<bool> SendReportAsync(Report report)
        {
            // Only each attachment's file name and content are carried over; the report's user
            // contact info is not part of what is sent.
            var feedbackAttachments = report.Attachments.Select(a => new FeedbackAttachment(a.FileName, a.Content)).ToList();
            var result = await _mantisBTClient.SendFeedbackAsync(report.Subject, report.ReportMessage, feedbackAttachments);
            return result;
        }

        #endregion

        private async Task InitializeSentryClientAsync()
        {
            _sentryClient.Initialize();

            if (await CheckIfDeviceRegisteredAsync())
            {
                await UpdateSentryDeviceUserContactInfoAsync();
            }
        }

        /// <summary>
        /// async void matches the EventHandler signature, so whatever raises the event does not
        /// wait for the update to finish.
        /// </summary>
        private async void DeviceInfoProviderOnDeviceInfoChanged(object sender, EventArgs e)
        {
            await UpdateSentryDeviceUserContactInfoAsync();
        }

        private void UserInfoProviderOnUserInfoChanged(object sender, EventArgs e)
        {
            UpdateUserContractInfo();
        }

        private void UpdateUserContractInfo()
        {
            var contactInfo = new SentryUserContactInfo(_userInfoProvider.Username, _userInfoProvider.Email);
            _sentryClient.UpdateUserInfo(contactInfo, _userInfoProvider.GetClaims());
        }

        private async Task UpdateSentryDeviceUserContactInfoAsync()
        {
            // Device info is pushed before user info, and the user details are read fresh from the
            // provider each time.
            var deviceInfo = await GetDeviceInfoAsync();
            _sentryClient.UpdateDeviceInfo(deviceInfo);

            var userContactInfo = new SentryUserContactInfo(_userInfoProvider.Username, _userInfoProvider.Email);
            var claims = _userInfoProvider.GetClaims();
            _sentryClient.UpdateUserInfo(userContactInfo, claims);
        }

        private async Task<DeviceInfo> GetDeviceInfoAsync()
        {
            // Either value can be an empty string when the provider has none.
            var deviceId = await _deviceInfoProvider.GetDeviceIdAsync();
            var deviceName = await _deviceInfoProvider.GetDeviceNameAsync();
            return new DeviceInfo(deviceId, deviceName);
        }

        private async Task<bool> CheckIfDeviceRegisteredAsync()
        {
            return await _deviceInfoProvider.GetIsDeviceRegisteredAsync();
        }
    }
}

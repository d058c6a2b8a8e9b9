/*
 * Sends the installer UI's navigation and action events to Google Analytics, tagging each session
 * with the device id and, when shared credentials hold a signed-in user, with that user's details.
 * The constructor registers which custom dimension each extra user field goes to. Initialize
 * configures the first session and creates the buffering wrapper, so it must run before TrackView
 * or TrackAction while analytics is enabled. If the device is not yet registered, a random id is
 * used at first and the session is configured again once the DeviceRegistered event fires. Both
 * tracking methods drop events when the configuration disables analytics.
 */
using CymeNia.Analytics;
using CymeNia.Analytics.GoogleAnalytics;
using CymeNia.CAUS.DeviceIdentification.Interfaces;
using CymeNia.Common.Annotations;
using CymeNia.Common.Logger;
using CymeNia.SharedCredentials;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using System;
using System.Collections.Generic;

namespace CymeNia.UniversalInstaller.Foundation.Analytics
{
    [UsedImplicitly]
    public class UiAnalyticsService : IUiAnalyticsService
    {
        private const string BuildingAdditionParameterName = "Building";
        private const string UserAdditionParameterName = "User";
        private const string PhysicalUnitAdditionParameterName = "PhysicalUnit";
        private const string OccupancyCompanyOrFamilyAdditionParameterName = "OccupancyCompanyOrFamily";
        private const string UserSubTypeAdditionParameterName = "UserSubType";

        /// <summary>
        /// Maps each additional parameter name to the custom dimension index its value is reported
        /// under; the keys must match those used in ConfigureSession.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, int> AdditionalParametersCustomDimensionsMappings;

        private readonly IGoogleAnalyticsService _googleAnalyticsService;
        private readonly IUniversalInstallerFoundationConfiguration _uiFoundationConfiguration;
        private readonly IDeviceRegistrationService _deviceRegistrationService;
        private readonly ICymeNiaSharedCredentialsStorage _cymeNiaSharedCredentialsStorage;

        /// <summary>
        /// Stays null until Initialize runs; every tracked event goes through it.
        /// </summary>
        private BufferingAnalyticsService _bufferedAnalyticsService;

        static UiAnalyticsService()
        {
            AdditionalParametersCustomDimensionsMappings = new Dictionary<string, int>
            {
                {BuildingAdditionParameterName, 6},
                {UserAdditionParameterName, 7},
                {PhysicalUnitAdditionParameterName, 8},
                {OccupancyCompanyOrFamilyAdditionParameterName, 9},
                {UserSubTypeAdditionParameterName, 10}
            };
        }

        public UiAnalyticsService(IGoogleAnalyticsService googleAnalyticsService, IUniversalInstallerFoundationConfiguration uiFoundationConfiguration,
            IDeviceRegistrationService deviceRegistrationService, ICymeNiaSharedCredentialsStorage cymeNiaSharedCredentialsStorage)
        {
            _googleAnalyticsService = googleAnalyticsService;
            _uiFoundationConfiguration = uiFoundationConfiguration;
            _deviceRegistrationService = deviceRegistrationService;
            _cymeNiaSharedCredentialsStorage = cymeNiaSharedCredentialsStorage;
            // Registered in the constructor so the mapping is in place before any ConfigureSession
            // call sends additional parameters.
            _googleAnalyticsService.MapAdditionalParametersOnCustomDimensions(AdditionalParametersCustomDimensionsMappings);
        }

        public void Initialize()
        {
            // A registered device keeps its real id; otherwise a fresh GUID is used for now.
            if (_deviceRegistrationService.IsDeviceRegistered)
            {
                ConfigureSession(_deviceRegistrationService.DeviceId);
            }
            else
            {
                //configure session with random device id for the first time and wait
                ConfigureSession(Guid.NewGuid().ToString());
                // Once registration completes, the handler configures the session again with the
                // real DeviceId.
                _deviceRegistrationService.DeviceRegistered += DeviceRegistrationServiceOnDeviceRegistered;
            }

            // Created only after the first session is configured, so every buffered event follows
            // that setup.
            _bufferedAnalyticsService = new BufferingAnalyticsService(_googleAnalyticsService);
        }

        public void TrackView(string path, string name)
        {
            // The navigation log line is written even when analytics is disabled.
            LoggerContext.Current.Log($"Navigated to \"{name}\" ({path})");

            if (!_uiFoundationConfiguration.IsAnalyticsEnabled)
            {
                return;
            }

            _bufferedAnalyticsService.TrackView(path, name);
        }

        public void TrackAction(string actionCategory, string action, string viewPath, string viewName, string label = null, int value = 0)
        {
            if (!_uiFoundationConfiguration.IsAnalyticsEnabled)
            {
                return;
            }

            _bufferedAnalyticsService.TrackAction(actionCategory, action, viewPath, viewName, label, value);
        }

        private void DeviceRegistrationServiceOnDeviceRegistered(object sender, EventArgs e)
        {
            ConfigureSession(_deviceRegistrationService.DeviceId);
        }

        /// <summary>
        /// Builds the user fields as "name (id)" strings, for example Username "jdoe" with Id 42
        /// gives "jdoe (42)". The user field is always added; each of the other four is added only
        /// when its info is present. Without stored user info the session gets no user id and no
        /// extra fields.
        /// </summary>
        private void ConfigureSession(string deviceId)
        {
            if (_cymeNiaSharedCredentialsStorage.TryGetUserInfo(out var userInfo))
            {
                Dictionary<string, string> additionalParameters = new Dictionary<string, string>
                {
                    {UserAdditionParameterName, $"{userInfo.Username} ({userInfo.Id})"}
                };

                if (userInfo.BuildingInfo != null)
                {
                    additionalParameters.Add(BuildingAdditionParameterName, $"{userInfo.BuildingInfo.Name} ({userInfo.BuildingInfo.Id})");
                }

                // The null-conditional skips the subtype both when TypeInfo is null and when its
                // name is empty.
                if (!string.IsNullOrEmpty(userInfo.TypeInfo?.Name))
                {
                    additionalParameters.Add(UserSubTypeAdditionParameterName, $"{userInfo.TypeInfo.Name} ({userInfo.TypeInfo.Id})");
                }

                if (userInfo.UnitInfo != null)
                {
                    additionalParameters.Add(PhysicalUnitAdditionParameterName, $"{userInfo.UnitInfo.Name} ({userInfo.UnitInfo.Id})");
                }

                if (userInfo.OccupancyInfo != null)
                {
                    additionalParameters.Add(OccupancyCompanyOrFamilyAdditionParameterName, $"{userInfo.OccupancyInfo.Name} ({userInfo.OccupancyInfo.Id})");
                }

                _googleAnalyticsService.ConfigureSession(deviceId, userInfo.Id.ToString(), additionalParameters);
            }
            else
            {
                _googleAnalyticsService.ConfigureSession(deviceId, null, null);
            }
        }
    }
}

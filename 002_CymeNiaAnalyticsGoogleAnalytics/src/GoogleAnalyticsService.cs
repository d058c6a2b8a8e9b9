using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using CymeNia.Analytics.GoogleAnalytics.Configuration;
using CymeNia.Analytics.GoogleAnalytics.TrackedParameters;
using CymeNia.Common.Annotations;
using CymeNia.Common.SystemUtilities;
using GoogleAnalyticsTracker.Core.Interface;
using GoogleAnalyticsTracker.Simple;

namespace CymeNia.Analytics.GoogleAnalytics
{
    /// <summary>
    /// Google Analytics service.
    /// </summary>
    [UsedImplicitly]
    public class GoogleAnalyticsService : IGoogleAnalyticsService
    {
        /// <summary>
        /// Read only while building the tracker environment in the constructor; later hits reuse
        /// that environment.
        /// </summary>
        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly SimpleTracker _tracker;
        private string _clientId;
        private string _userId;
        private IReadOnlyDictionary<string, string> _sessionParameters = new Dictionary<string, string>(0);
        private IReadOnlyDictionary<string, int> _additionalParametersCustomDimansionsMappings;

        /// <summary>
        /// Creates a new instance of the <see cref="GoogleAnalyticsService"/> class.
        /// </summary>
        /// <param name="configuration">The <see cref="IGoogleAnalyticsConfiguration"/> object</param>
        /// <param name="environmentInfoService">The <see cref="IEnvironmentInfoService"/> object</param>
        public GoogleAnalyticsService(IGoogleAnalyticsConfiguration configuration, IEnvironmentInfoService environmentInfoService)
        {
            _environmentInfoService = environmentInfoService;
            // The environment must be built before the tracker, because the tracker takes it as a
            // constructor argument and it is not supplied again per hit.
            var trackerEnvironment = GetTrackerInvironment();

            _tracker = new SimpleTracker(configuration.TrackingId, configuration.TrackingDomain, trackerEnvironment);
        }

        /// <summary>
        /// Configures user session on the google analytics.
        /// </summary>
        /// <param name="clientId">Current identifier on the client side.</param>
        /// <param name="userId">The identifier of the current user.</param>
        /// <param name="additionalParameters">Additional parameters to store with each <c>server side event</c></param>
        public void ConfigureSession(string clientId, string userId, IReadOnlyDictionary<string, string> additionalParameters)
        {
            _clientId = clientId;
            _userId = userId;
            // A null parameter set becomes an empty dictionary, so the loop in
            // ApplySessionParameters can iterate without a null check.
            _sessionParameters = additionalParameters ?? new Dictionary<string, string>(0);
        }

        /// <summary>
        /// Sets the mapping between additional paramters and custom dimensions.
        /// </summary>
        /// <param name="additionalParametersCustomDimensionsMappings">The set of mappings between additional parameters and custom dimensions</param>
        public void MapAdditionalParametersOnCustomDimensions(IReadOnlyDictionary<string, int> additionalParametersCustomDimensionsMappings)
        {
            // Every key later passed to ConfigureSession must appear here, and every value must
            // lie in 1 to 12, or each tracked hit throws.
            _additionalParametersCustomDimansionsMappings = additionalParametersCustomDimensionsMappings;
        }

        /// <summary>
        /// Track information about the current view.
        /// </summary>
        /// <param name="path">URL path to the document.</param>
        /// <param name="name">Document name.</param>
        /// <returns><see langword="true"/> if tracking operation succeeded, otherwise <see langword="false"/>.</returns>
        public async Task<bool> TrackViewAsync(string path, string name)
        {
            // Session values are applied before sending so that each hit carries the current ids,
            // language and custom dimensions.
            var pageView = new PageViewWithCustomDimensions { DocumentTitle = name, DocumentLocationUrl = path };
            ApplySessionParameters(pageView);

            var trackingResult = await _tracker.TrackAsync(pageView);
            return trackingResult.Success;
        }

        /// <summary>
        /// Track information about user actions.
        /// </summary>
        /// <param name="category">Event category.</param>
        /// <param name="action">Event action.</param>
        /// <param name="label">Event label.</param>
        /// <param name="value">Event value.</param>
        /// <returns><see langword="true"/> if tracking operation succeeded, otherwise <see langword="false"/>.</returns>
        public Task<bool> TrackActionAsync(string category, string action, string label = null, int value = 0)
        {
            // Passes null view path and name, so the event carries no document title or location.
            return TrackActionAsync(category, action, null, null, label, value);
        }

        /// <summary>
        /// Track information about user actions.
        /// </summary>
        /// <param name="category">Event category.</param>
        /// <param name="action">Event action.</param>
        /// <param name="viewPath">URL path to the document.</param>
        /// <param name="viewName">Document name.</param>
        /// <param name="label">Event label.</param>
        /// <param name="value">Event value.</param>
        /// <returns><see langword="true"/> if tracking operation succeeded, otherwise <see langword="false"/>.</returns>
        public async Task<bool> TrackActionAsync(string category, string action, string viewPath, string viewName, string label = null, int value = 0)
        {
            var eve = new EventTrackingWithCustomDimensions
            {
                Category = category,
                Action = action,
                Label = label,
                Value = value,
                DocumentTitle = viewName,
                DocumentLocationUrl = viewPath
            };
            ApplySessionParameters(eve);

            var trackingResult = await _tracker.TrackAsync(eve);
            return trackingResult.Success;
        }

        private ITrackerEnvironment GetTrackerInvironment()
        {
            var machineName = _environmentInfoService.MachineName;
            var platform = _environmentInfoService.OperatingSystem.Platform.ToString();
            var platformVersion = _environmentInfoService.OperatingSystem.Version.ToString();
            var platformVersionString = _environmentInfoService.OperatingSystem.VersionString;

            return new SimpleTrackerEnvironment(machineName, platform, platformVersion, platformVersionString);
        }

        private void ApplySessionParameters(ISessionParameters sessionParameters)
        {
            // A fresh cache buster per hit keeps repeated identical requests from being served
            // from a cache.
            sessionParameters.CacheBuster = _tracker.AnalyticsSession.GenerateCacheBuster();
            sessionParameters.UserId = _userId;
            sessionParameters.ClientId = _clientId;
            // Read at send time, so a change of UI culture shows up on the next hit.
            sessionParameters.UserLanguage = CultureInfo.CurrentUICulture.Name;

            // Runs on every hit; if ConfigureSession has not been called yet, the field is still
            // an empty set and the loop does nothing.
            foreach (var pair in _sessionParameters)
            {
                // A session key with no mapping throws KeyNotFoundException, and a null mapping
                // throws too, so the hit is never sent.
                var customDimension = _additionalParametersCustomDimansionsMappings[pair.Key];
                SetCustomDimensionValue(sessionParameters, customDimension, pair.Value);
            }
        }

        /// <summary>
        /// Maps a dimension number to its property; only 1 to 12 exist, for example 3 sets
        /// CustomDimension3, while 0 or 13 throws ArgumentOutOfRangeException.
        /// </summary>
        private static void SetCustomDimensionValue(ISessionParameters sessionParameters, int customDimension, string value)
        {
            switch (customDimension)
            {
                case 1:
                    sessionParameters.CustomDimension1 = value;
                    break;
                case 2:
                    sessionParameters.CustomDimension2 = value;
                    break;
                case 3:
                    sessionParameters.CustomDimension3 = value;
                    break;
                case 4:
                    sessionParameters.CustomDimension4 = value;
                    break;
                case 5:
                    sessionParameters.CustomDimension5 = value;
                    break;
                case 6:
                    sessionParameters.CustomDimension6 = value;
                    break;
                case 7:
                    sessionParameters.CustomDimension7 = value;
                    break;
                case 8:
                    sessionParameters.CustomDimension8 = value;
                    break;
                case 9:
                    sessionParameters.CustomDimension9 = value;
                    break;
                case 10:
                    sessionParameters.CustomDimension10 = value;
                    break;
                case 11:
                    sessionParameters.CustomDimension11 = value;
                    break;
                case 12:
                    sessionParameters.CustomDimension12 = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("customDimension");
            }
        }
    }
}

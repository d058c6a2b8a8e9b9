using System.Collections.Generic;

namespace CymeNia.Analytics.GoogleAnalytics
{
    /// <summary>
    /// Google Analytics service.
    /// </summary>
    public interface IGoogleAnalyticsService : IAnalyticsService
    {
        /// <summary>
        /// Sets the mapping between additional paramters and custom dimensions.
        /// </summary>
        /// <param name="additionalParametersCustomDimensionsMappings">The set of mappings between additional parameters and custom dimensions</param>
        void MapAdditionalParametersOnCustomDimensions(IReadOnlyDictionary<string, int> additionalParametersCustomDimensionsMappings);
    }
}

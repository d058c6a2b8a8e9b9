/*
 * Defines the shape that GoogleAnalyticsService.ApplySessionParameters fills on both page-view and
 * event hits: the library's parameter groups plus twelve custom dimension slots, which
 * SetCustomDimensionValue picks by number 1 to 12.
 */
using GoogleAnalyticsTracker.Core.TrackerParameters.Interface;

namespace CymeNia.Analytics.GoogleAnalytics
{
    /// <summary>
    /// The library's own ISessionParameters is written out in full because this interface has the
    /// same name.
    /// </summary>
    internal interface ISessionParameters : IGeneralParameters, IHitParameters, IUserParameters, ISystemInfoParameters, IContentInformationParameters, GoogleAnalyticsTracker.Core.TrackerParameters.Interface.ISessionParameters, ITrafficSourcesParameters
    {
        string CustomDimension1 { get; set; }
        string CustomDimension2 { get; set; }
        string CustomDimension3 { get; set; }
        string CustomDimension4 { get; set; }
        string CustomDimension5 { get; set; }
        string CustomDimension6 { get; set; }
        string CustomDimension7 { get; set; }
        string CustomDimension8 { get; set; }
        string CustomDimension9 { get; set; }
        string CustomDimension10 { get; set; }
        string CustomDimension11 { get; set; }
        string CustomDimension12 { get; set; }
    }
}

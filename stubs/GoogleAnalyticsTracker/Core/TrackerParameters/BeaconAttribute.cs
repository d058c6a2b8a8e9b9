// Small stand-in for the GoogleAnalyticsTracker package (Measurement Protocol client), written from its callers in this repo.
using System;

namespace GoogleAnalyticsTracker.Core.TrackerParameters
{
    /// <summary>
    /// The Measurement Protocol name a property's value is sent under, e.g. "dt" or "cd1".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BeaconAttribute : Attribute
    {
        public BeaconAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

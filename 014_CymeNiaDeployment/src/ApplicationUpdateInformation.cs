/*
 * Holds an immutable record of an application update: the version before the update and when the
 * update started, with an "empty" state where neither is set.
 */
namespace CymeNia.Deployment
{
    using System;

    public class ApplicationUpdateInformation
    {
        public Version PreviousVersion { get; }

        public DateTime StartDateTime { get; }

        /// <summary>
        /// True only when both values are unset; a record with just one of them set is not empty.
        /// </summary>
        public bool IsEmpty => PreviousVersion == null && StartDateTime == default(DateTime);

        /// <summary>
        /// Each access builds a new instance, so test for emptiness with IsEmpty rather than by
        /// reference equality.
        /// </summary>
        public static ApplicationUpdateInformation Empty => new ApplicationUpdateInformation(null, default(DateTime));

        public ApplicationUpdateInformation(Version previousVersion, DateTime startDateTime)
        {
            PreviousVersion = previousVersion;
            StartDateTime = startDateTime;
        }
    }
}

/*
 * Appends the stored user record to a caller's StringBuilder as "Label - value" lines, reading the
 * shared credentials storage on each call. When a record exists, the user id and user name come
 * first. Each present part of the record (type, building, management company, unit, occupancy)
 * then adds an ID line and an optional name line. The fields and their order match the claims
 * built by RegistryUserInfoProvider, plus the user name line.
 */
using System.Globalization;
using System.Text;
using CymeNia.Common.Annotations;
using CymeNia.SharedCredentials;

namespace CymeNia.Reporting.ReportingInfoAppenders
{
    /// <summary>
    /// Provides reporting info appending from the shared app data.
    /// </summary>
    [UsedImplicitly]
    public class DefaultReportingInfoAppender : IReportingInfoAppender
    {
        private readonly ICymeNiaSharedCredentialsStorage _sharedCredentialsStorage;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultReportingInfoAppender"/> class.
        /// </summary>
        /// <param name="sharedCredentialsStorage">Shared credentials storage.</param>
        public DefaultReportingInfoAppender(ICymeNiaSharedCredentialsStorage sharedCredentialsStorage)
        {
            _sharedCredentialsStorage = sharedCredentialsStorage;
        }

        #region IReportingInfoAppender implementation

        /// <inheritdoc />
        public void AppendInfo(StringBuilder stringBuilder)
        {
            if (!_sharedCredentialsStorage.TryGetUserInfo(out var userInfo))
            {
                // With no stored record, nothing is appended and the builder is left as it was.
                return;
            }

            // Invariant culture keeps the id text the same whatever the machine's culture.
            stringBuilder.AppendLine("User ID - " + userInfo.Id.ToString(CultureInfo.InvariantCulture));
            // This line is written even when the name is empty or null, giving "User Name - ".
            stringBuilder.AppendLine("User Name - " + userInfo.Username);

            // A present part with id 3 and an empty name writes only its ID line, such as "User
            // Type ID - 3"; a null part writes nothing.
            if (userInfo.TypeInfo != null)
            {
                stringBuilder.AppendLine("User Type ID - " + userInfo.TypeInfo.Id.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(userInfo.TypeInfo.Name))
                {
                    stringBuilder.AppendLine("User Type Name - " + userInfo.TypeInfo.Name);
                }
            }

            if (userInfo.BuildingInfo != null)
            {
                stringBuilder.AppendLine("Building ID - " + userInfo.BuildingInfo.Id.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(userInfo.BuildingInfo.Name))
                {
                    stringBuilder.AppendLine("Building Name - " + userInfo.BuildingInfo.Name);
                }
            }

            if (userInfo.ManagementCompanyInfo != null)
            {
                stringBuilder.AppendLine("Management Company ID - " + userInfo.ManagementCompanyInfo.Id.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(userInfo.ManagementCompanyInfo.Name))
                {
                    stringBuilder.AppendLine("Management Company Name - " + userInfo.ManagementCompanyInfo.Name);
                }
            }

            if (userInfo.UnitInfo != null)
            {
                stringBuilder.AppendLine("Unit ID - " + userInfo.UnitInfo.Id.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(userInfo.UnitInfo.Name))
                {
                    stringBuilder.AppendLine("Unit Name - " + userInfo.UnitInfo.Name);
                }
            }

            if (userInfo.OccupancyInfo != null)
            {
                stringBuilder.AppendLine("Occupancy ID - " + userInfo.OccupancyInfo.Id.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(userInfo.OccupancyInfo.Name))
                {
                    stringBuilder.AppendLine("Occupancy Name - " + userInfo.OccupancyInfo.Name);
                }
            }
        }

        #endregion
    }
}

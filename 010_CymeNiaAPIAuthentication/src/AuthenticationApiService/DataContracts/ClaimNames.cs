/*
 * Shared claim type names. They serve both as the JSON member names of the user-info response and
 * as the types of the claims built from it, so the two stay in step.
 */
namespace CymeNia.API.Authentication.AuthenticationApiService.DataContracts
{
    /// <summary>
    /// Id and name constants come in pairs that GetClaimsFrom emits together.
    /// </summary>
    public static class ClaimNames
    {
        public const string Subject = "sub";
        public const string PreferredUsername = "preferred_username";
        public const string UserTypeId = "user_type_id";
        public const string UserTypeName = "user_type_name";
        public const string ManagementCompanyId = "mgmt_company_id";
        public const string ManagementCompanyName = "mgmt_company_name";
        public const string UnitOccupancyId = "unit_occupancy_id";
        public const string UnitOccupancyName = "unit_occupancy_name";
        public const string PhysicalUnitId = "physical_unit_id";
        public const string PhysicalUnitName = "physical_unit_name";
        public const string PropertyId = "property_id";
        public const string PropertyName = "property_name";
    }
}

/*
 * Constant claim-type keys for looking up identity claims by string; "sub" and
 * "preferred_username" are standard OpenID Connect names, the others are not.
 */
namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService
{
  public static class ClaimNames
  {
    public const string Subject = "sub";
    public const string PreferredUsername = "preferred_username";
    public const string UserType = "user_type";
    public const string ManagementCompany = "management_company";
    public const string UnitOccupancy = "unit_occupancy";
    public const string PhysicalUnit = "physical_unit";
    public const string Property = "property";
  }
}

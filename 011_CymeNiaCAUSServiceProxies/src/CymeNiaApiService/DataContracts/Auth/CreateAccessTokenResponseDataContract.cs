/*
 * Internal token response shape, mapping the snake_case access_token and refresh_token fields onto
 * properties.
 */
using System.Runtime.Serialization;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Auth
{
  [DataContract]
  internal class CreateAccessTokenResponseDataContract
  {
    [DataMember(Name = "access_token")]
    public string AccessToken { get; set; }

    [DataMember(Name = "refresh_token")]
    public string RefreshToken { get; set; }
  }
}

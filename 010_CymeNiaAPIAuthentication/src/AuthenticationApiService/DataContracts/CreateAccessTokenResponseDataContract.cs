/*
 * Maps the token endpoint's JSON success body. A present id_token decides whether claims are read
 * from it or fetched from the user-info endpoint.
 */
using System.Runtime.Serialization;

namespace CymeNia.API.Authentication.AuthenticationApiService.DataContracts
{
    [DataContract]
    internal class CreateAccessTokenResponseDataContract
    {
        [DataMember(Name = "id_token")]
        public string IdToken { get; set; }

        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Whole seconds, converted with TimeSpan.FromSeconds by the service.
        /// </summary>
        [DataMember(Name = "expires_in")]
        public int ExpiresInSeconds { get; set; }
    }
}

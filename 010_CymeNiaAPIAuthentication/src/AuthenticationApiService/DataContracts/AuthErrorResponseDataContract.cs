/*
 * Maps the error field of the token server's JSON failure body; only this value is compared with
 * invalid_grant.
 */
using System.Runtime.Serialization;

namespace CymeNia.API.Authentication.AuthenticationApiService.DataContracts
{
    [DataContract]
    internal class AuthErrorResponseDataContract
    {
        [DataMember(Name = "error")]
        public string Error { get; set; }
    }
}

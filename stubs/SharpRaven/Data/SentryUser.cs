// Small stand-in for the SharpRaven package (Sentry client), written from its callers in this repo.
using Newtonsoft.Json;

namespace SharpRaven.Data
{
    public class SentryUser
    {
        public SentryUser(string username)
        {
            Username = username;
        }

        [JsonProperty("username", NullValueHandling = NullValueHandling.Ignore)]
        public string Username { get; set; }

        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }
    }
}

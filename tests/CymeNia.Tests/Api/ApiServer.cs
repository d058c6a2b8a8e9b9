using System;
using System.IO;
using CymeNia.Tests.Support;
using ServerStandIn;

namespace CymeNia.Tests.Api
{
    /// <summary>
    /// The server stand-in holding one user, with the settings of parts 009, 010 and 011 pointed at
    /// it (App.config gives the program its URLs and scope only, not the client and keys).
    /// </summary>
    internal static class ApiServer
    {
        public const string Username = "anna";
        public const string Password = "correct horse";

        public static StandInServer Start()
        {
            var server = TestEnvironment.StartServer();
            // The first two settings classes take Uri values. The CAUS settings below get the same
            // addresses as strings.
            SetSettings("CymeNia.API.Properties.Settings, CymeNia.API", ("ApiServiceUri", server.BaseUri));
            SetSettings(
                "CymeNia.API.Authentication.Properties.Settings, CymeNia.API.Authentication",
                ("AuthServiceUri", server.BaseUri),
                ("ClientId", "universal-installer"),
                ("ClientSecret", "installer-secret"),
                ("RequiredScope", "api_identity offline_access"),
                ("SingleSignOnRedirectUri", new Uri(server.BaseUri, "signin-callback")));
            SetSettings(
                "CymeNia.CAUS.ServiceProxies.Properties.Settings, CymeNia.CAUS.ServiceProxies",
                ("ApiServiceUrl", server.BaseUri.ToString()),
                ("AuthServiceUrl", server.BaseUri.ToString()),
                ("ClientId", "universal-installer"),
                ("ClientSecret", "installer-secret"),
                ("DevicesSubscriptionKey", "devices-key"),
                ("ApplicationsSubscriptionKey", "applications-key"));
            // This file holds the user's password and the claims the other tests assert, such as
            // sub "42", user_type_name "Tenant" and property_name "Harbour View".
            WriteData(server, "signin/users/" + Username + ".json", @"{""password"": ""correct horse"", ""claims"": {
                ""sub"": ""42"", ""user_type_id"": ""3"", ""user_type_name"": ""Tenant"", ""property_id"": ""7"",
                ""property_name"": ""Harbour View"", ""user_type"": {""id"": 3, ""name"": ""Tenant""}}}");
            return server;
        }

        public static void WriteData(StandInServer server, string path, string json)
        {
            // The path is relative to DataFolder. Missing folders are created, and an existing
            // file is overwritten.
            path = Path.Combine(server.DataFolder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json);
        }

        /// <summary>
        /// A new signing key on the server: every access token issued before is refused.
        /// </summary>
        public static void RotateSigningKey(StandInServer server)
        {
            // File.Delete does not throw when the file is already gone, so rotating twice without
            // a sign-in in between does not fail.
            File.Delete(Path.Combine(server.DataFolder, "signin", "signing.key"));
        }

        private static void SetSettings(string settingsType, params (string Name, object Value)[] values)
        {
            // With throwOnError set to true, a type or assembly that cannot be found throws here
            // instead of giving null. "Default" is the static instance, so every later reader in
            // the process sees these values.
            var settings = Type.GetType(settingsType, true).GetProperty("Default").GetValue(null);
            foreach (var (name, value) in values)
            {
                // The values are set through the string indexer only. Save is never called, so
                // they live in memory for this process.
                settings.GetType().GetProperty("Item", new[] { typeof(string) }).SetValue(settings, value, new object[] { name });
            }
        }
    }
}

// Small stand-in for the SharpRaven package (Sentry client), written from its callers in this repo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharpRaven.Data;

namespace SharpRaven
{
    /// <summary>
    /// Sends each captured event to the store endpoint of the DSN's host,
    /// {scheme}://{public key}:{secret key}@{host}/{path}{project id} giving
    /// {scheme}://{host}/{path}api/{project id}/store/. An empty DSN sends nothing.
    /// </summary>
    public class RavenClient : IRavenClient
    {
        private readonly Uri _dsn;
        private readonly ISentryUserFactory _sentryUserFactory;

        public RavenClient(string dsn, ISentryUserFactory sentryUserFactory = null)
        {
            // An empty DSN here gives a client whose Capture only returns null. SharpRaven's own
            // Dsn type throws ArgumentNullException for an empty or whitespace string instead.
            _dsn = string.IsNullOrEmpty(dsn) ? null : new Uri(dsn);
            _sentryUserFactory = sentryUserFactory ?? new SentryUserFactory();
            Logger = "root";
            Tags = new Dictionary<string, string>();
        }

        public string Logger { get; set; }

        public string Release { get; set; }

        public IDictionary<string, string> Tags { get; }

        public string Capture(SentryEvent @event)
        {
            if (_dsn == null)
            {
                return null;
            }

            var eventId = Guid.NewGuid().ToString("N");
            var exceptions = new List<JObject>();
            for (var exception = @event.Exception; exception != null; exception = exception.InnerException)
            {
                exceptions.Insert(0, new JObject
                {
                    ["type"] = exception.GetType().Name,
                    ["value"] = exception.Message,
                    ["module"] = exception.GetType().Namespace,
                    ["stacktrace"] = exception.StackTrace
                });
            }

            var packet = new JObject
            {
                ["event_id"] = eventId,
                ["timestamp"] = DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture),
                ["level"] = @event.Level.ToString().ToLowerInvariant(),
                ["logger"] = Logger,
                ["platform"] = "csharp",
                ["release"] = Release,
                ["message"] = @event.Exception?.Message,
                ["server_name"] = Environment.MachineName,
                ["tags"] = JObject.FromObject(Tags),
                ["user"] = JObject.FromObject(_sentryUserFactory.Create()),
                ["exception"] = new JObject { ["values"] = new JArray(exceptions) }
            };

            var keys = _dsn.UserInfo.Split(':');
            var path = _dsn.AbsolutePath.Substring(0, _dsn.AbsolutePath.LastIndexOf('/') + 1);
            var projectId = _dsn.AbsolutePath.Substring(path.Length);
            var storeUri = new Uri(_dsn.GetLeftPart(UriPartial.Authority) + path + "api/" + projectId + "/store/");
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.Headers["X-Sentry-Auth"] = "Sentry sentry_version=7, sentry_client=SharpRaven/2.4.0, sentry_key=" + keys[0]
                        + (keys.Length > 1 ? ", sentry_secret=" + keys[1] : string.Empty);
                    var answer = client.UploadString(storeUri, packet.ToString(Formatting.None));
                    return (string)JObject.Parse(answer)["id"];
                }
            }
            catch (WebException exception)
            {
                Console.Error.WriteLine("[ERROR] Failed to send the event to Sentry: " + exception.Message);
                return null;
            }
        }
    }
}

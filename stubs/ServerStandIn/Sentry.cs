// Stand-in for the Sentry store endpoint: POST api/{project}/store/ with an X-Sentry-Auth key
// keeps the event in Sentry/{project}/{event_id}.json and answers its id.
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public sealed partial class StandInServer
    {
        [Route("POST", @"/api/(?<project>\d+)/store/")]
        private void StoreSentryEvent(HttpListenerContext context, ReceivedRequest received, Match match)
        {
            // Any header containing sentry_key= passes, and the key is never checked against the
            // project, which Sentry does.
            if (!(context.Request.Headers["X-Sentry-Auth"] ?? string.Empty).Contains("sentry_key="))
            {
                context.Response.StatusCode = 401;
                return;
            }

            var sentryEvent = JObject.Parse(received.BodyText);
            var folder = Directory.CreateDirectory(Path.Combine(DataFolder, "Sentry", match.Groups["project"].Value)).FullName;
            File.WriteAllText(Path.Combine(folder, (string)sentryEvent["event_id"] + ".json"), sentryEvent.ToString());
            WriteText(context.Response, 200, "application/json", new JObject { ["id"] = sentryEvent["event_id"] }.ToString(Formatting.None));
        }
    }
}

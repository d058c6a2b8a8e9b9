// Stand-in for the MantisBT REST API: POST api/rest/issues with an API token creates an issue in a
// project the data folder holds (MantisBT/Projects.json, [{"id": 7, "name": "..."}]); issues are
// kept in MantisBT/Issues.json.
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public sealed partial class StandInServer
    {
        private static readonly object MantisBTLock = new object();

        /// <summary>
        /// 401 without a token, 404 for an unknown project, else 201 with {"issue": {...}}.
        /// </summary>
        [Route("POST", "/api/rest/issues")]
        private void CreateMantisIssue(HttpListenerContext context, ReceivedRequest received, Match match)
        {
            if (string.IsNullOrEmpty(context.Request.Headers["Authorization"]))
            {
                context.Response.StatusCode = 401;
                return;
            }

            var issue = JObject.Parse(received.BodyText);
            lock (MantisBTLock)
            {
                var project = ReadRecords("MantisBT", "Projects").FirstOrDefault(candidate => (int)candidate["id"] == (int?)issue["project"]?["id"]);
                if (project == null)
                {
                    WriteText(context.Response, 404, "application/json", new JObject { ["message"] = "Project not found" }.ToString());
                    return;
                }

                var issues = ReadRecords("MantisBT", "Issues");
                issue["id"] = issues.Count + 1;
                issue["project"]["name"] = project["name"];
                issues.Add(issue);
                WriteRecords("MantisBT", "Issues", issues);
            }

            WriteText(context.Response, 201, "application/json", new JObject { ["issue"] = issue }.ToString(Formatting.None));
        }
    }
}

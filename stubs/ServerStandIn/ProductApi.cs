// Stand-in for the product API (Devices and Applications, v2): it answers from JSON arrays in the
// data folder, Applications/{Applications,Versions,VersionDependencies,DeviceXrefs}.json, and stores
// what is posted, put or patched there and in Devices/Devices.json. Every call needs a bearer token
// from the sign-in stand-in (401 otherwise). Lists come back as {"value": [...]} with the OData
// options the clients send: $filter (eq, and, or, brackets, Application/...), $skip, $top and
// $expand=VersionDependencies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public sealed partial class StandInServer
    {
        private static readonly object ProductApiLock = new object();

        [Route("POST", "/Devices/v2/(Devices/)?RegisterNewDevice")]
        private void RegisterNewDevice(HttpListenerContext context, ReceivedRequest received, Match match)
        {
            var token = ReadBearerToken(context.Request);
            if (token == null)
            {
                context.Response.StatusCode = 401;
                return;
            }

            var device = JObject.Parse(received.BodyText);
            device["Id"] = Guid.NewGuid().ToString();
            device["RegisteredBy"] = token["preferred_username"];
            lock (ProductApiLock)
            {
                var devices = ReadRecords("Devices", "Devices");
                devices.Add(device);
                WriteRecords("Devices", "Devices", devices);
            }

            WriteText(context.Response, 200, "application/json", new JObject { ["value"] = device["Id"] }.ToString(Formatting.None));
        }

        [Route("GET,POST,PUT,PATCH", @"/Applications/v2/(?<set>Applications|Versions|VersionDependencies|DeviceXrefs)(\((?<key>[^)]*)\))?")]
        private void ServeApplications(HttpListenerContext context, ReceivedRequest received, Match match)
        {
            var response = context.Response;
            if (ReadBearerToken(context.Request) == null)
            {
                response.StatusCode = 401;
                return;
            }

            var set = match.Groups["set"].Value;
            var query = context.Request.QueryString;
            lock (ProductApiLock)
            {
                var records = ReadRecords("Applications", set);
                var keyFields = set == "VersionDependencies" ? new[] { "ApplicationVersionId", "DependsOnApplicationId" }
                    : set == "DeviceXrefs" ? new[] { "ApplicationId", "DeviceId" }
                    : new[] { "Id" };
                // Key values are split on commas and matched by position against keyFields, so
                // OData's named form for composite keys, (Field=value,...), matches no record
                // here, and PUT or PATCH on it answers 404.
                var key = match.Groups["key"].Value.Split(',').Select(part => part.Trim('\'')).ToArray();
                var found = records.Cast<JObject>().FirstOrDefault(record =>
                    keyFields.Length == key.Length
                    && keyFields.Select((field, i) => string.Equals(record[field]?.ToString(), key[i], StringComparison.OrdinalIgnoreCase)).All(equal => equal));

                switch (context.Request.HttpMethod)
                {
                    case "GET":
                        // A GET with a key in the URL still returns the whole filtered list
                        // wrapped in "value", unlike OData, which answers with the single entity.
                        var items = records.Cast<JObject>()
                            .Where(record => query["$filter"] == null || MatchesFilter(record, query["$filter"]))
                            .Skip(int.Parse(query["$skip"] ?? "0"))
                            .Take(int.Parse(query["$top"] ?? int.MaxValue.ToString()))
                            .ToList();
                        // $expand is honoured only for VersionDependencies on Versions, and any
                        // other value is ignored, where an OData service would expand it or reject
                        // it.
                        if (set == "Versions" && (query["$expand"] ?? "").Contains("VersionDependencies"))
                        {
                            var dependencies = ReadRecords("Applications", "VersionDependencies");
                            items.ForEach(item => item["VersionDependencies"] = new JArray(
                                dependencies.Where(dependency => dependency["ApplicationVersionId"].ToString() == item["Id"].ToString())));
                        }

                        WriteText(response, 200, "application/json", new JObject { ["value"] = new JArray(items) }.ToString(Formatting.None));
                        return;
                    case "POST":
                        var posted = JObject.Parse(received.BodyText);
                        if (keyFields[0] == "Id" && (int?)posted["Id"] is null or 0)
                        {
                            posted["Id"] = records.Select(record => (int)record["Id"]).DefaultIfEmpty(0).Max() + 1;
                        }

                        records.Add(posted);
                        WriteRecords("Applications", set, records);
                        WriteText(response, 201, "application/json", posted.ToString(Formatting.None));
                        return;
                    default:
                        if (found == null)
                        {
                            response.StatusCode = 404;
                            return;
                        }

                        var changes = JObject.Parse(received.BodyText);
                        if (context.Request.HttpMethod == "PUT")
                        {
                            found.Replace(changes);
                        }
                        else
                        {
                            found.Merge(changes);
                        }

                        WriteRecords("Applications", set, records);
                        response.StatusCode = 204;
                        return;
                }
            }
        }

        private JArray ReadRecords(string folder, string set)
        {
            var path = Path.Combine(DataFolder, folder, set + ".json");
            return File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
        }

        private void WriteRecords(string folder, string set, JArray records)
        {
            Directory.CreateDirectory(Path.Combine(DataFolder, folder));
            File.WriteAllText(Path.Combine(DataFolder, folder, set + ".json"), records.ToString());
        }

        private bool MatchesFilter(JObject record, string filter)
        {
            var tokens = Regex.Matches(filter, @"\(|\)|'[^']*'|[^\s()]+").Cast<Match>().Select(token => token.Value).ToList();
            var position = 0;
            return EvaluateFilter(record, tokens, ref position, "or");
        }

        /// <summary>
        /// Reads one "or" chain of "and" chains of terms: a bracketed filter, "Path eq literal", or a
        /// boolean "Path" (Application/IsActive reads the record's application).
        /// </summary>
        private bool EvaluateFilter(JObject record, List<string> tokens, ref int position, string joiner)
        {
            var result = joiner == "or" ? EvaluateFilter(record, tokens, ref position, "and") : EvaluateTerm(record, tokens, ref position);
            while (position < tokens.Count && tokens[position].Equals(joiner, StringComparison.OrdinalIgnoreCase))
            {
                position++;
                var next = joiner == "or" ? EvaluateFilter(record, tokens, ref position, "and") : EvaluateTerm(record, tokens, ref position);
                result = joiner == "or" ? result || next : result && next;
            }

            return result;
        }

        private bool EvaluateTerm(JObject record, List<string> tokens, ref int position)
        {
            if (tokens[position] == "(")
            {
                position++;
                var inner = EvaluateFilter(record, tokens, ref position, "or");
                position++;
                return inner;
            }

            var path = tokens[position++].Split('/');
            var owner = path.Length == 1 ? record : ReadRecords("Applications", path[0] + "s").Cast<JObject>()
                .FirstOrDefault(candidate => candidate["Id"]?.ToString() == record[path[0] + "Id"]?.ToString());
            var value = owner?[path.Last()];
            // Operators other than eq, such as ne, gt or contains, are not read. The term falls
            // back to the boolean test below, and the loops in EvaluateFilter stop at the
            // operator, so the rest of the filter is skipped, where OData would apply it.
            if (position < tokens.Count && tokens[position].Equals("eq", StringComparison.OrdinalIgnoreCase))
            {
                position += 2;
                return string.Equals(value?.ToString(), tokens[position - 1].Trim('\''), StringComparison.OrdinalIgnoreCase);
            }

            return value?.Type == JTokenType.Boolean && (bool)value;
        }
    }
}

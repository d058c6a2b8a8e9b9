// Stand-in for the analytics collector (Measurement Protocol): each hit posted to /collect is
// appended, as its form text, to Analytics/hits.txt.
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace ServerStandIn
{
    public sealed partial class StandInServer
    {
        private static readonly object AnalyticsLock = new object();

        [Route("POST", "/collect")]
        private void CollectHit(HttpListenerContext context, ReceivedRequest received, Match match)
        {
            lock (AnalyticsLock)
            {
                Directory.CreateDirectory(Path.Combine(DataFolder, "Analytics"));
                File.AppendAllText(Path.Combine(DataFolder, "Analytics", "hits.txt"), received.BodyText + "\n");
            }

            context.Response.StatusCode = 200;
        }
    }
}

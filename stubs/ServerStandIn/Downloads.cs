// Stand-in for the download hosts of installer files: files/<name> from the data folder's files/.
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace ServerStandIn
{
    public sealed partial class StandInServer
    {
        /// <summary>
        /// HEAD answers the length; GET sends the file, or from the offset of a "bytes=N-" range
        /// with 206 Partial Content.
        /// </summary>
        [Route("GET,HEAD", "/files/(?<name>.+)")]
        private void ServeFile(HttpListenerContext context, ReceivedRequest received, Match match)
        {
            var response = context.Response;
            var path = Path.Combine(DataFolder, "files", Uri.UnescapeDataString(match.Groups["name"].Value));
            if (!File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }

            var content = File.ReadAllBytes(path);
            var offset = 0;
            var range = context.Request.Headers["Range"];
            var rangeMatch = range == null ? Match.Empty : Regex.Match(range, @"bytes=(\d+)-");
            if (rangeMatch.Success)
            {
                offset = (int)Math.Min(long.Parse(rangeMatch.Groups[1].Value), content.Length);
                response.StatusCode = 206;
                response.AddHeader("Content-Range", $"bytes {offset}-{content.Length - 1}/{content.Length}");
            }

            response.ContentType = "application/octet-stream";
            response.ContentLength64 = content.Length - offset;
            if (context.Request.HttpMethod == "GET")
            {
                response.OutputStream.Write(content, offset, content.Length - offset);
            }
        }
    }
}

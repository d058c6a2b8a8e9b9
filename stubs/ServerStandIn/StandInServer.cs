// Stand-in for the servers the CymeNia code talks to (see README): one HttpListener on 127.0.0.1.
// Each partial file of this class serves one server's endpoints through [Route] methods.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ServerStandIn
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RouteAttribute : Attribute
    {
        public string Methods { get; }

        public string Pattern { get; }

        public RouteAttribute(string methods, string pattern)
        {
            Methods = methods;
            Pattern = pattern;
        }
    }

    /// <summary>
    /// A request the stand-in received, kept so that a run can read back what was sent.
    /// </summary>
    public sealed class ReceivedRequest
    {
        public string Method { get; set; }

        public string Path { get; set; }

        public NameValueCollectionCopy Headers { get; set; }

        public byte[] Body { get; set; }

        public string BodyText => Encoding.UTF8.GetString(Body);
    }

    public sealed class NameValueCollectionCopy : Dictionary<string, string>
    {
        public NameValueCollectionCopy() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    public sealed partial class StandInServer : IDisposable
    {
        private readonly List<(string[] Methods, Regex Pattern, MethodInfo Handler)> _routes;
        private HttpListener _listener;

        /// <summary>
        /// Files and records the endpoints serve; what is posted is stored beside them.
        /// </summary>
        public string DataFolder { get; }

        public Uri BaseUri { get; private set; }

        public ConcurrentQueue<ReceivedRequest> Received { get; } = new ConcurrentQueue<ReceivedRequest>();

        public StandInServer(string dataFolder)
        {
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            _routes = typeof(StandInServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Select(method => (Method: method, Route: method.GetCustomAttribute<RouteAttribute>()))
                .Where(route => route.Route != null)
                .Select(route => (route.Route.Methods.Split(','), new Regex("^" + route.Route.Pattern + "$", RegexOptions.IgnoreCase), route.Method))
                .ToList();
        }

        /// <summary>
        /// Port 0 takes a free loopback port.
        /// </summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var socket = new TcpListener(IPAddress.Loopback, 0);
                socket.Start();
                port = ((IPEndPoint)socket.LocalEndpoint).Port;
                socket.Stop();
            }

            BaseUri = new Uri($"http://127.0.0.1:{port}/");
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUri.ToString());
            _listener.Start();
            Task.Run(ListenAsync);
        }

        public IReadOnlyList<ReceivedRequest> ReceivedOn(string pathPrefix)
        {
            return Received.Where(request => request.Path.StartsWith(pathPrefix, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public void Dispose()
        {
            _listener?.Close();
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var body = new MemoryStream();
                await request.InputStream.CopyToAsync(body);
                var received = new ReceivedRequest
                {
                    Method = request.HttpMethod,
                    Path = request.Url.AbsolutePath,
                    Headers = new NameValueCollectionCopy(),
                    Body = body.ToArray()
                };
                foreach (string key in request.Headers.AllKeys)
                {
                    received.Headers[key] = request.Headers[key];
                }

                Received.Enqueue(received);

                foreach (var route in _routes)
                {
                    var match = route.Pattern.Match(received.Path);
                    if (match.Success && route.Methods.Contains(request.HttpMethod, StringComparer.OrdinalIgnoreCase))
                    {
                        var result = route.Handler.Invoke(this, new object[] { context, received, match });
                        if (result is Task task)
                        {
                            await task;
                        }

                        return;
                    }
                }

                response.StatusCode = 404;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try
                {
                    response.StatusCode = 500;
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private static void WriteText(HttpListenerResponse response, int statusCode, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = statusCode;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}

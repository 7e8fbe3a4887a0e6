// Stand-in for IIS (Debian's xsp4 does not start under Mono 6.8): serves an ASP.NET (System.Web)
// application folder on http://127.0.0.1:{port}{virtualDir}/. An HttpListener takes the requests;
// each is handed to System.Web's HttpRuntime through an HttpWorkerRequest inside an ApplicationHost
// created for the folder, so Global.asax (Application_Start, the application events), the web.config
// handlers, cookies and sessions work as under IIS.
// The folder's bin/ must hold the application's assemblies and WebHost.exe (the host type's assembly).
// Usage: mono WebHost.exe port folder [virtualDir]   (virtualDir defaults to "/")
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web.Hosting;

namespace WebHost
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly AppHost _host;
        private readonly string _virtualDir;

        public static void Main(string[] args)
        {
            using (var server = new Server(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : "/"))
            {
                Console.WriteLine("WebHost: " + Path.GetFullPath(args[1]) + " on " + server.Root);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public Server(int port, string folder, string virtualDir)
        {
            _virtualDir = "/" + virtualDir.Trim('/');
            _host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), _virtualDir, Path.GetFullPath(folder));
            Root = "http://127.0.0.1:" + port + _virtualDir.TrimEnd('/') + "/";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(_listen) { IsBackground = true }.Start();
        }

        /// <summary>URL of the application, ending with '/'.</summary>
        public string Root { get; private set; }

        public void Dispose()
        {
            _listener.Close();
        }

        private void _listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => _serve(context));
            }
        }

        private void _serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            var data = new RequestData
            {
                Method = request.HttpMethod,
                Path = Uri.UnescapeDataString(request.Url.AbsolutePath),
                Query = request.Url.Query.TrimStart('?'),
                Headers = request.Headers.AllKeys.Select(name => new[] { name, request.Headers[name] }).ToArray(),
                Body = body.ToArray(),
                LocalPort = request.LocalEndPoint.Port,
                RemoteAddress = request.RemoteEndPoint.Address.ToString()
            };
            ResponseData reply = _host.Process(data);

            HttpListenerResponse response = context.Response;
            response.StatusCode = reply.Status;
            response.StatusDescription = reply.StatusDescription;
            foreach (var header in reply.Headers)
            {
                string name = header[0];
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    response.ContentType = header[1];
                else if (!_setByListener.Contains(name))
                    response.AppendHeader(name, header[1]);
            }
            response.ContentLength64 = reply.Body.Length;
            response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            response.Close();
        }

        // the listener writes these from the reply itself
        private static readonly HashSet<string> _setByListener = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Content-Length", "Transfer-Encoding", "Connection", "Keep-Alive", "Date", "Server"
        };
    }

    /// <summary>A request as it crosses into the application's domain.</summary>
    [Serializable]
    public class RequestData
    {
        public string Method;
        public string Path;
        public string Query;
        public string[][] Headers;
        public byte[] Body;
        public int LocalPort;
        public string RemoteAddress;
    }

    /// <summary>The reply as it comes back from the application's domain.</summary>
    [Serializable]
    public class ResponseData
    {
        public int Status = 200;
        public string StatusDescription = "OK";
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }

    /// <summary>
    /// Lives in the application's domain (created by ApplicationHost) and runs each request
    /// through HttpRuntime.
    /// </summary>
    public class AppHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public ResponseData Process(RequestData request)
        {
            var worker = new WorkerRequest(request);
            System.Web.HttpRuntime.ProcessRequest(worker);
            return worker.WaitForReply();
        }
    }
}

// Part of the IIS stand-in (see Server.cs): one request as System.Web's HttpRuntime reads it and
// writes its reply.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    public class WorkerRequest : SimpleWorkerRequest
    {
        private readonly RequestData _request;
        private readonly ResponseData _reply = new ResponseData();
        private readonly MemoryStream _body = new MemoryStream();
        private readonly ManualResetEvent _ended = new ManualResetEvent(false);

        public WorkerRequest(RequestData request)
            : base(_page(request.Path), request.Query, TextWriter.Null)
        {
            _request = request;
        }

        /// <summary>The path of the request inside the application.</summary>
        private static string _page(string path)
        {
            string root = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
            return path.Length > root.Length ? path.Substring(root.Length).TrimStart('/') : "";
        }

        public ResponseData WaitForReply()
        {
            _ended.WaitOne();
            _reply.Body = _body.ToArray();
            return _reply;
        }

        // the whole path is the file path (no path info), as IIS maps the application's handlers

        public override string GetUriPath()
        {
            return _request.Path;
        }

        public override string GetFilePath()
        {
            return _request.Path;
        }

        public override string GetPathInfo()
        {
            return "";
        }

        public override string GetFilePathTranslated()
        {
            return Path.Combine(HttpRuntime.AppDomainAppPath, _page(_request.Path).Replace('/', Path.DirectorySeparatorChar));
        }

        public override string GetHttpVerbName()
        {
            return _request.Method;
        }

        public override string GetRawUrl()
        {
            return _request.Path + (_request.Query.Length > 0 ? "?" + _request.Query : "");
        }

        public override string GetRemoteAddress()
        {
            return _request.RemoteAddress;
        }

        /// <summary>
        /// A fixed local address is reported whatever interface the request came in on, while IIS
        /// reports the real one.
        /// </summary>
        public override string GetLocalAddress()
        {
            return "127.0.0.1";
        }

        public override string GetServerName()
        {
            return "127.0.0.1";
        }

        public override int GetLocalPort()
        {
            return _request.LocalPort;
        }

        public override string GetKnownRequestHeader(int index)
        {
            return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
        }

        public override string GetUnknownRequestHeader(string name)
        {
            var header = _request.Headers.FirstOrDefault(h => h[0].Equals(name, StringComparison.OrdinalIgnoreCase));
            return header != null ? header[1] : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return _request.Headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();
        }

        public override byte[] GetPreloadedEntityBody()
        {
            return _request.Body;
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return true;
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            _reply.Status = statusCode;
            _reply.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            _reply.Headers.Add(new[] { name, value });
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            _body.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Position = offset;
                var buffer = new byte[length];
                int read = file.Read(buffer, 0, buffer.Length);
                _body.Write(buffer, 0, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            // Sending a file by its handle throws here, while IIS accepts it; only the file-name
            // overload is served.
            throw new NotSupportedException("files are sent by name");
        }

        /// <summary>
        /// Flushing sends nothing here: the body stays in memory until EndOfRequest or
        /// CloseConnection releases WaitForReply, so a client never gets part of a reply early as
        /// it can from IIS.
        /// </summary>
        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            _ended.Set();
        }

        // HttpRuntime ends a request that failed before the application ran (e.g. in
        // Application_Start) by closing the connection instead
        public override void CloseConnection()
        {
            _ended.Set();
        }
    }
}

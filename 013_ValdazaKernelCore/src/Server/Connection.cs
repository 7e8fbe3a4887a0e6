/*
 * Serves one HTTP request from an accepted socket. The constructor reads the request line and
 * headers, and Process sends GET, POST or PUT to a handler. Each handler gathers the query and
 * body arguments, lets the optional IWebServerNotify callback decide whether a file is served, and
 * then writes the reply. Reply bodies are collected in a byte list by SendFile and SendString, and
 * SendOk writes the status line and headers, with the final length, ahead of that body. SendError
 * and Redirect write header lines straight to the stream. Process closes the stream when it ends,
 * so an instance handles a single request.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using System.Xml;

namespace Valdaza.Kernel.Core.Server
{
    public class Connection : IDisposable
    {
        /// <summary>
        /// Sent in the Server header line by SendError, Redirect and SendOk.
        /// </summary>
        private const string serverID = "Valdaza.WebServer";

        /// <summary>
        /// Request headers filled by _getCommand. StringDictionary stores keys in lower case, which
        /// is why the handlers look up "content-length" in lower case.
        /// </summary>
        private StringDictionary _parameters;
        /// <summary>
        /// Body fields decoded by _doPost. The collection is cleared before each decode and then
        /// handed to OnPost.
        /// </summary>
        private NameValueCollection _postVars;
        /// <summary>
        /// Query-string arguments of the request target, rebuilt by each handler through _urlArgs.
        /// </summary>
        private NameValueCollection _getArgs;
        private NetworkStream _ns;
        /// <summary>
        /// Reply body built up by SendFile and SendString. SendOk uses its count as the
        /// Content-length, and Process sets it to null once the request is finished.
        /// </summary>
        private List<byte> _responseBuffer = new List<byte>();
        /// <summary>
        /// MIME type written by SendOk. _doGet replaces it from the served file's extension, and
        /// the Set...ContentType methods let a callback choose it.
        /// </summary>
        private string _contentType = "text/html";
        private IWebServerNotify _webServerNotify;
        /// <summary>
        /// Set by SendError so that SendOk writes neither a 200 header nor the buffered body after
        /// the error headers.
        /// </summary>
        private bool _errorSent;

        /// <summary>
        /// Used when the path is empty once its leading slash is removed, as for "GET / HTTP/1.1".
        /// </summary>
        private readonly string _defaultPageName = "index.html";
        #region Property
        private Socket _socket;
        public string WebRootPath { get; set; } = String.Empty;
        /// <summary>
        /// The request line as read by the constructor, e.g. "GET /a.html?x=1 HTTP/1.1".
        /// </summary>
        public string Command { get; private set; }
        /// <summary>
        /// These are prefix tests on the method word. When the request line was empty, all three
        /// are false and Process sends nothing.
        /// </summary>
        public bool IsPost => Command.StartsWith("POST");
        public bool IsGet => Command.StartsWith("GET");
        public bool IsPut => Command.StartsWith("PUT");

        protected string HostName { get; private set; }
        protected IPAddress CurrentAddress { get; private set; }
        public int Port { get; set; }
        public bool Running { get; private set; }
        public IWebServerNotify WebServerNotify
        {
            set
            {
                _webServerNotify = value;
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// Walks an XFDF-style tree recursively. An xfdf, fields or group node descends into its
        /// first child and does not go on to its own siblings. Any other element is stored and the
        /// walk then moves to its next sibling, and non-element nodes such as whitespace text are
        /// skipped. Values are the element's inner text, and a repeated key overwrites the earlier
        /// value.
        /// </summary>
        private void _parseXmlParms(XmlNode node, NameValueCollection postVars)
        {
            if (node == null) return;
            if (node.Name.Equals("xfdf"))
            {
                _parseXmlParms(node.FirstChild, postVars);
            }
            else if (node.Name.Equals("fields"))
            {
                _parseXmlParms(node.FirstChild, postVars);
            }
            else if (node.Name.Equals("group"))
            {
                _parseXmlParms(node.FirstChild, postVars);
            }
            else if (node is XmlElement)
            {
                if (node.Name.Equals("field"))
                {
                    var elem = node as XmlElement;
                    // GetAttribute returns an empty string when the attribute is absent, so a
                    // field without xfdf:original is keyed by its name attribute instead.
                    string nm = elem.GetAttribute("xfdf:original");
                    if (string.IsNullOrEmpty(nm))
                        nm = elem.Attributes["name"].Value;
                    postVars[nm] = elem.InnerText;
                }
                else
                {
                    // Elements other than field are keyed by their own tag name, e.g.
                    // <city>Lyon</city> gives city=Lyon.
                    var elem = node as XmlElement;
                    postVars[elem.Name] = elem.InnerText;
                }
                _parseXmlParms(node.NextSibling, postVars);
            }
            else _parseXmlParms(node.NextSibling, postVars);
        }

        /// <summary>
        /// Reads up to content-length bytes of body, decodes them as UTF-8 and passes the raw text
        /// to OnPut together with the query arguments. Without a callback, rep stays true and the
        /// requested file is served. SendOk then writes the reply either way.
        /// </summary>
        private void _doPut(string argument)
        {
            // attente du transfert complet  contenu POST
            int contentLength = int.Parse(_parameters["content-length"]);
            // attente du transfert complet de la requete
            Valdera.Kernel.Core.UbiCore.Sleep(1000);
            StringBuilder buff = new StringBuilder();

            _getArgs = _urlArgs(argument);
            try
            {

                // Each read asks for no more than the buffer holds: for a content-length of
                // 100000, the first read asks for 65535 bytes and the next for 34465. Read may
                // return fewer bytes, so posLus advances by the actual count. A return of 0 means
                // the peer closed, and the loop keeps the partial body.
                int MAXBUFFSIZE = 65535;
                byte[] sockBuffer = new byte[MAXBUFFSIZE];
                int posLus = 0;
                while (posLus < contentLength)
                {
                    int restantAlire = contentLength - posLus > MAXBUFFSIZE ? MAXBUFFSIZE : (contentLength - posLus);
                    int recv = _ns.Read(sockBuffer, 0, restantAlire);
                    if (recv == 0)
                        break;
                    string s = Encoding.UTF8.GetString(sockBuffer, 0, recv);
                    buff.Append(s);
                    posLus += recv;
                }
            }
            catch (Exception ex)
            {
                // A read failure is logged, and the handler carries on with whatever body was
                // collected.
                Valdera.Kernel.Core.UbiLog.Exception(new Valdera.Kernel.Core.UbiException(ex, "error while reading args:"));
            }
            string argsPost = buff.ToString();
            bool rep = true;
            if (_webServerNotify != null)
                rep = _webServerNotify.OnPut(_getArgs, argsPost, this);
            if (rep)
                _doResponse(argument);
            SendOk();
        }

        /// <summary>
        /// The callback is asked only when the request target contains "index.html". Every other
        /// GET is served straight from disk.
        /// </summary>
        private void _doGet(string argument)
        {
            bool rep = true;
            _getArgs = _urlArgs(argument);
            // get command
            if (argument.IndexOf("index.html") >= 0 && _webServerNotify != null)
                rep = _webServerNotify.OnGet(_getArgs, this);
            if (rep)
            {
                var path = _doResponse(argument);
                // The type comes from the file extension of the path returned by _doResponse. It
                // is set even when that file was missing, in which case SendError has already set
                // _errorSent and SendOk writes nothing.
                _contentType = MimeMapping.GetMimeMapping(path);
                if( Path.GetExtension(path).ToLower() == ".svg")
                    _contentType = "image/svg+xml";
            }
            SendOk();
        }

        /// <summary>
        /// Reads the body as _doPut does, then decodes it as XFDF-style XML when it contains
        /// "&lt;fields", and as URL-encoded name=value pairs otherwise. OnPost then receives both
        /// the query and body collections.
        /// </summary>
        private void _doPost(string argument)
        {
            // attente du transfert complet  contenu POST
            int contentLength = int.Parse(_parameters["content-length"]);
            Valdera.Kernel.Core.UbiCore.Sleep(1000);
            StringBuilder buff = new StringBuilder();
            string argsPost = null;

            _getArgs = _urlArgs(argument);
            try
            {

                int MAXBUFFSIZE = 65535;
                byte[] sockBuffer = new byte[MAXBUFFSIZE];
                int posLus = 0;
                while (posLus < contentLength)
                {
                    int restantAlire = contentLength - posLus > MAXBUFFSIZE ? MAXBUFFSIZE : (contentLength - posLus);
                    int recv = _ns.Read(sockBuffer, 0, restantAlire);
                    if (recv == 0)
                        break;
                    string s = Encoding.UTF8.GetString(sockBuffer, 0, recv);
                    buff.Append(s);
                    posLus += recv;
                }
            }
            catch (Exception ex)
            {
                Valdera.Kernel.Core.UbiLog.Exception(new Valdera.Kernel.Core.UbiException(ex, "error while reading args:"));
            }
            _postVars.Clear();
            argsPost = buff.ToString();
            if (argsPost.IndexOf("<fields") >= 0)
            {
                try
                {
                    var xdoc = new XmlDocument();
                    // With no resolver, the load does not fetch external DTDs or entities named in
                    // the posted XML.
                    xdoc.XmlResolver = null;
                    xdoc.LoadXml(argsPost);
                    _parseXmlParms(xdoc.DocumentElement, _postVars);
                }
                catch (Exception ex)
                {
                    // Malformed XML is logged, and OnPost is still called with whatever fields
                    // were stored before the error.
                    Valdera.Kernel.Core.UbiLog.Exception(new Valdera.Kernel.Core.UbiException(ex, "error decoding XML result:"));
                }
            }
            else
            {
                // Trace for "a=1&b=x%20y": the first field is "a=1" (a=1) and ppos moves to 4. No
                // further '&' is found, so pos2 becomes 11 and the second field is "b=x%20y" (b="x
                // y"). Only values are URL-decoded, not keys.
                int ppos = 0;
                while (ppos < argsPost.Length)
                {
                    int pos2 = argsPost.IndexOf("&", ppos);
                    if (pos2 < 0) pos2 = argsPost.Length;
                    var field = argsPost.Substring(ppos, pos2 - ppos);
                    int pos3 = field.IndexOf("=");
                    string key = field.Substring(0, pos3);
                    string value = HttpUtility.UrlDecode(field.Substring(pos3 + 1));
                    _postVars[key] = value;
                    ppos = pos2 + 1;
                }                
            }
            bool rep = true;
            if (_webServerNotify != null)
                rep = _webServerNotify.OnPost(_getArgs, _postVars, this);
            if (rep)
                _doResponse(argument);
            SendOk();
        }

        /// <summary>
        /// Maps the request target to a file under WebRootPath. GetUrl drops the query and decodes
        /// it, the leading slash is removed, and an empty path falls back to the default page. For
        /// example, "/img/a%20b.png?x=1 HTTP/1.1" becomes "img/a b.png". The combined path is
        /// returned even on a 404, because _doGet uses it for the content type.
        /// </summary>
        private string _doResponse(string argument)
        {
            string path2 = GetUrl(argument);
            if (path2.StartsWith("/"))
                path2 = path2.Substring(1);
            if (path2.Length == 0)
                path2 = _defaultPageName;
            string path = Path.Combine(WebRootPath, path2);
            // Path.Combine returns the second path unchanged when it is absolute, so the root
            // check also decides whether such a path is served.
            if (_isUnderRoot(WebRootPath, path) && File.Exists(path))
            {
                SendFile(path);
            }
            else
                SendError(404, "File Not Found");
            return path;
        }

        /// <summary>
        /// GetFullPath resolves "." and ".." segments before a case-insensitive prefix test. With
        /// root "/srv/www", "../x.txt" resolves to "/srv/x.txt" and is rejected. The separator
        /// added to the root stops "/srv/wwwdata/x" from matching "/srv/www". An empty root means
        /// the current directory.
        /// </summary>
        private static bool _isUnderRoot(string root, string path)
        {
            string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            if (!fullRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullRoot += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Buffers a small HTML page holding the HTML-encoded exception message. Process then sends
        /// it through SendOk unless SendError has already run.
        /// </summary>
        private void _doResponse(Exception ex)
        {
            SendString("<html>");
            SendString("<body>");
            SendString("<p>");
            SendString("an error occured");
            SendString("</p>");
            SendString("<pre>");
            SendString("Error:" + HttpUtility.HtmlEncode(ex.Message));
            SendString("</pre>");
            SendString("</body>");
            SendString("</html>");
        }

        /// <summary>
        /// Reads lines up to the first empty one; _readLine also returns an empty string at end of
        /// stream. The first line is the request line. Each later line is split at its first colon
        /// into a trimmed name and value. Lines without a colon, or starting with one, are ignored,
        /// and the first copy of a repeated header is kept.
        /// </summary>
        private string _getCommand()
        {
            _parameters.Clear();
            string retVal = "";
            bool first = true;

            try
            {
                string line = "";
                while ((line = _readLine()) != null && line.Length > 0)
                {
                    if (first)
                    {
                        retVal = line;
                        first = false;
                    }
                    else
                    {
                        int pos = line.IndexOf(":");
                        if (pos > 0 && !_parameters.ContainsKey(line.Substring(0, pos).Trim()))
                            _parameters.Add(line.Substring(0, pos).Trim(), line.Substring(pos + 1).Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Valdera.Kernel.Core.UbiException(ex, "can't decode Command");
            }
            return retVal;
        }

        /// <summary>
        /// Reads one byte at a time so that no body bytes are taken from the stream, leaving them
        /// for the handlers' Read calls. A line ends at "\n", "\r\n" or end of stream, and its
        /// bytes are decoded as UTF-8.
        /// </summary>
        private string _readLine()
        {
            List<byte> buffer = new List<byte>();
            while (true)
            {
                int nextChar = _ns.ReadByte();

                if (nextChar == -1 || nextChar == '\n')
                    break;
                if (nextChar == '\r')
                {
                    nextChar = _ns.ReadByte();
                    if (nextChar == '\n')
                        break;
                }
                buffer.Add((byte)nextChar);
            }
            return Encoding.UTF8.GetString(buffer.ToArray());
        }

        /// <summary>
        /// Skips leading whitespace and the method word and returns the trimmed rest, e.g. "GET
        /// /a?x=1 HTTP/1.1" gives "/a?x=1 HTTP/1.1". It returns an empty string when there is
        /// nothing after the method.
        /// </summary>
        private string _commandArg(string command)
        {
            int pos = 0;

            // sauter la commande
            while (pos < command.Length && Char.IsWhiteSpace(command, pos)) pos++;
            if (pos >= command.Length) return String.Empty;
            while (pos < command.Length && !Char.IsWhiteSpace(command, pos)) pos++;
            if (pos >= command.Length) return String.Empty;
            return command.Substring(pos).Trim();
        }

        /// <summary>
        /// Copies characters up to the first '?' or whitespace, then URL-decodes them, so
        /// "/a%20b?x=1 HTTP/1.1" gives "/a b".
        /// </summary>
        private string GetUrl(string argument)
        {
            StringBuilder res = new StringBuilder();
            var iter = argument.GetEnumerator();
            while (iter.MoveNext())
            {
                var c = iter.Current;
                if (c == '?' || Char.IsWhiteSpace(c))
                    break;
                res.Append(c);
            }
            return HttpUtility.UrlDecode(res.ToString());
        }

        /// <summary>
        /// Takes the text after the first '?' and cuts it just before "HTTP/". For "/p?a=1&amp;flag
        /// HTTP/1.1" that gives "a=1&amp;flag", which yields a=1 and flag=flag, since a pair
        /// without '=' uses its whole text as both name and value. With no '?', IndexOf gives -1
        /// and the whole argument is parsed. Names and values are URL-decoded, and later duplicates
        /// overwrite earlier ones.
        /// </summary>
        private NameValueCollection _urlArgs(string command)
        {
            int pos = command.IndexOf("?");
            string tmp = command.Substring(pos + 1);
            int pos2 = tmp.IndexOf("HTTP/");
            if (pos2 >= 0)
                tmp = tmp.Substring(0, pos2 - 1);
            string[] paires = tmp.Split('&');
            var res = new NameValueCollection();
            foreach (var paire in paires)
            {
                int pos3 = paire.IndexOf("=");
                string nom = paire;
                string val = paire;
                if (pos3 >= 0)
                {
                    nom = paire.Substring(0, pos3);
                    val = paire.Substring(pos3 + 1);
                }
                res[HttpUtility.UrlDecode(nom)] = HttpUtility.UrlDecode(val);
            }
            return res;
        }
        #endregion

        #region public method

        /// <summary>
        /// Loads the whole file into memory and appends it to the reply buffer. Nothing reaches the
        /// socket until SendOk. A missing file or a read failure throws UbiException.
        /// </summary>
        public void SendFile(string path)
        {
            if (!File.Exists(path))
                throw new Valdera.Kernel.Core.UbiException("missing file: sendfile " + path);
            try
            {
                using( var ms = new MemoryStream() )
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    fs.CopyTo(ms);
                    _responseBuffer.AddRange(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                throw new Valdera.Kernel.Core.UbiException(ex, "can't send the file " + path);
            }
        }

        /// <summary>
        /// Appends UTF-8 bytes to the reply buffer, so they count toward the Content-length sent by
        /// SendOk.
        /// </summary>
        public void SendString(string msg)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(msg);
            _responseBuffer.AddRange(buffer);
        }

        /// <summary>
        /// Writes to the socket at once as ASCII and bypasses the reply buffer. This is how header
        /// lines go out ahead of the body.
        /// </summary>
        public void SendStringUnbuffered(string msg)
        {
            byte[] buffer = Encoding.ASCII.GetBytes(msg);
            try
            {
                SendBuffer(buffer, buffer.Length);
            }
            catch (Exception ex)
            {
                throw new Valdera.Kernel.Core.UbiException(ex, "can't send response");
            }
        }

        /// <summary>
        /// Writes bytes straight to the stream with no headers, so the caller decides where they
        /// fall relative to SendOk's output.
        /// </summary>
        public void SendBuffer(byte[] buff, int buffLength)
        {
            _ns.Write(buff, 0, buffLength);
        }
        /// <summary>
        /// Writes a complete header block that ends in the blank line but carries no body. Setting
        /// _errorSent turns the handler's later SendOk into a no-op.
        /// </summary>
        private void SendError(int errno, string errString)
        {
            SendStringUnbuffered(string.Format("HTTP/1.1 {0} {1}\r\n", errno, errString));
            SendStringUnbuffered(string.Format("Date:{0}\r\n", DateTime.Now));
            SendStringUnbuffered(string.Format("Server:{0}\r\n", serverID));
            SendStringUnbuffered("Content-Type: text/html; charset=utf-8\r\n");
            SendStringUnbuffered("Connection: close\r\n\r\n");
            _errorSent = true;
        }
        /// <summary>
        /// Writes a 302 status, Date, Server and Location header lines straight to the stream,
        /// without buffering.
        /// </summary>
        public void Redirect(string url)
        {
            SendStringUnbuffered("HTTP/1.1 302 Found\r\n");
            SendStringUnbuffered(string.Format("Date:{0}\r\n", DateTime.Now));
            SendStringUnbuffered(string.Format("Server:{0}\r\n", serverID));
            SendStringUnbuffered("Location:" + url + "\r\n");
        }

        /// <summary>
        /// Content-length is the byte count of the buffer, e.g. SendString("héllo") adds 6 bytes. A
        /// charset is appended only when the type has none, so "text/html" is sent as "text/html;
        /// charset=utf-8".
        /// </summary>
        public void SendOk()
        {
            // an error reply is already complete
            if (_errorSent) return;
            SendStringUnbuffered("HTTP/1.1 200 OK\r\n");
            SendStringUnbuffered(string.Format("Date:{0}\r\n", DateTime.Now));
            SendStringUnbuffered(string.Format("Server:{0}\r\n", serverID));
            SendStringUnbuffered("Content-type:" + _contentType + (_contentType.Contains("charset=") ? "\r\n" : "; charset=utf-8\r\n"));
            SendStringUnbuffered("Content-length: " + _responseBuffer.Count.ToString() + "\r\n");
            SendStringUnbuffered("\r\n");
            try
            {
                SendBuffer(_responseBuffer.ToArray(), _responseBuffer.Count);
            }
            catch (Exception ex)
            {
                throw new Valdera.Kernel.Core.UbiException(ex, "can't send response");
            }
        }
        public void SetHtmlContentType()
        {
            _contentType = "text/html";
        }

        /// <summary>
        /// The charset is already named here, so SendOk does not append utf-8.
        /// </summary>
        public void SetHtmlContentTypeIso()
        {
            _contentType = "text/html; charset=iso-8859-1";
        }

        public void SetPdfContentType()
        {
            _contentType = "application/pdf";
        }

        #endregion

        /// <summary>
        /// est appele par la classe WebServeur par pool de taches
        /// </summary>
        /// <param name="s">socket with client</param>
        public Connection(Socket s, IWebServerNotify wsn, string webRootPath)
        {
            WebRootPath = webRootPath;
            _parameters = new StringDictionary();
            _postVars = new NameValueCollection();

            _webServerNotify = wsn;
            _socket = s;
            // The stream owns the socket, so closing it in Process also closes the socket.
            _ns = new NetworkStream(_socket, FileAccess.ReadWrite, true);
            // retrieve client parameters
            IPEndPoint ip = (IPEndPoint)_socket.RemoteEndPoint;
            CurrentAddress = ip.Address;
            // Reverse DNS lookup of the client address; it happens before the request line is
            // read.
            HostName = Dns.GetHostEntry(CurrentAddress).HostName;
            // The request line and headers are read here, so they are available before Process is
            // called.
            Command = _getCommand();
        }

        /// <summary>
        /// Runs the handler that matches the method; other methods get no reply before the stream
        /// is closed. An exception is logged and answered with the error page as a 200 unless error
        /// headers were already sent.
        /// </summary>
        public void Process()
        {
            try
            {
                if (IsGet)
                {
                    _doGet(_commandArg(Command));
                }
                else if (IsPost)
                {
                    _doPost(_commandArg(Command));
                }
                else if (IsPut)
                {
                    _doPut(_commandArg(Command));
                }
            }
            catch (Exception ex)
            {
                // log ici
                Valdera.Kernel.Core.UbiLog.Exception(new Valdera.Kernel.Core.UbiException(ex, "can't process commande : " + Command));
                if (_ns != null)
                {
                    _doResponse(ex);
                    SendOk();
                }
            }
            finally
            {
                // Once Process returns, the Send methods can no longer buffer, and the stream,
                // with its socket, is closed.
                _responseBuffer = null;
                if (_ns != null)
                {
                    _ns.Flush();
                    _ns.Close();
                }
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // Pour détecter les appels redondants

        /// <summary>
        /// Only records that Dispose ran. The stream and socket are closed by Process, not here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

using System.Collections.Specialized;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// Receives the requests of an embedded web server (UbiWebServer); the reply is written
    /// through the server. Returning true lets the server answer with the file of the request's
    /// path instead.
    /// </summary>
    public interface IUbiWebServerNotify
    {
        bool OnGet(NameValueCollection getVar);
        bool OnPost(NameValueCollection getVar, NameValueCollection postVar);
        bool OnPut(NameValueCollection getPut, string putStr);
    }
}

/*
 * Declares callbacks, one each for HTTP GET, POST and PUT, that receive parsed request variables
 * and the connection, and return a flag.
 */
using Valdera.Kernel.Core;
using System.Collections.Specialized;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// interface permettant d'ausculter le serveur
    /// </summary>
    public interface IWebServerNotify
    {
        bool OnGet(NameValueCollection getVar, Connection cnx);
        bool OnPost(NameValueCollection getVar, NameValueCollection postVar, Connection cnx);
        bool OnPut(NameValueCollection getPut, string putStr, Connection cnx);
    }
}

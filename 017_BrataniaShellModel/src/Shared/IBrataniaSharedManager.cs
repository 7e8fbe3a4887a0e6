using Bratania.Shell.Kernel;
using Bratania.Shell.Model.EvleRa;
using Valdera.Kernel.DateTime;

namespace Bratania.Shell.Model.Shared
{
    /// <summary>
    /// Interface IBrataniaSharedManager: what the services share through the shell: the event
    /// log, the logins of the portals, the connection configuration, the portal and the
    /// conversion of documents to text.
    /// </summary>
    public interface IBrataniaSharedManager
    {
        /// <summary>
        /// Writes an event to the event log: its code, the item and service it concerns, its
        /// severity, the message for the user and the detail (an error message), at stamp.
        /// </summary>
        void LogEvent(string codeEvent, string itemIdentification, string service, BrataniaEventLogSeverityEnum severity, string userMessage, string detail, UbiTimestamp stamp);

        BrataniaConfigurationInfo LoadConnexionConfiguration();

        /// <summary>
        /// The login of the portal that authorizes the services; null when none is stored.
        /// </summary>
        BrataniaLogin GetAuthorizationPortalLogin();

        /// <summary>
        /// The login stored for the service name; null when none is.
        /// </summary>
        BrataniaLogin GetLoginByServiceName(string serviceName);

        /// <summary>
        /// Deletes the login; nothing for null.
        /// </summary>
        void DeleteLogin(BrataniaLogin login);

        IBrataniaPortailSage PortailSage { get; }

        /// <summary>
        /// The portal's web service at the url, through the web proxy the portal uses.
        /// </summary>
        EvleRaService GetSageService(string url);

        /// <summary>
        /// The header that authenticates the operation with the login stored for the service
        /// name (or the portal's login when there is none).
        /// </summary>
        Bratania.Shell.Model.EvleRa.AuthenticationHeader GetSageAuthenticationHeader(string operation, string loginServiceName);

        /// <summary>
        /// The document's bytes, compressed, as Base64 text.
        /// </summary>
        string ZipBytesDocumentToString(byte[] document);

        /// <summary>
        /// The bytes of a document ZipBytesDocumentToString wrote.
        /// </summary>
        byte[] UnZipDocumentToByte(string document);
    }
}

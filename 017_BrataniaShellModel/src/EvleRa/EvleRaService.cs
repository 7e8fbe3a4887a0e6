/*
 * Calls the portal's SOAP web service synchronously. Each public method packs its arguments into
 * an object array and passes it, with the operation name, to SoapHttpClientProtocol.Invoke. It
 * then casts element 0 of the reply to its own return type. Requests go to Url, which the
 * constructor sets. Only GetArchiveAuthorization carries AuthenticationHeaderValue as a SOAP
 * header, so callers set that field before calling it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Bratania.Shell.Model.EvleRa
{
    /// <summary>
    /// The client of the portal's web service (SOAP 1.1): the web methods the services call.
    /// </summary>
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name = "EvleRaServiceSoap", Namespace = "http://portal.example/Portal/V3.0/")]
    public partial class EvleRaService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Serialized as a SOAP header by each method whose SoapHeaderAttribute names this field;
        /// here that is only GetArchiveAuthorization.
        /// </summary>
        public AuthenticationHeader AuthenticationHeaderValue;

        public EvleRaService()
        {
            // This is a default endpoint. Callers assign Url before calling to reach another
            // server.
            this.Url = "http://localhost/EvleRa/EvleRaService.asmx";
        }

        [SoapHeaderAttribute("AuthenticationHeaderValue")]
        [SoapDocumentMethodAttribute("http://portal.example/Portal/V3.0/GetArchiveAuthorization", RequestNamespace = "http://portal.example/Portal/V3.0/", ResponseNamespace = "http://portal.example/Portal/V3.0/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ArchiveAuthorizationResult GetArchiveAuthorization(ArchiveType archiveType, ArchiveInfo archiveInfo, ProductInfo productInfo)
        {
            // The array order must follow the method's parameter order, because Invoke maps the
            // values to the request's parameters by position.
            object[] results = this.Invoke("GetArchiveAuthorization", new object[] { archiveType, archiveInfo, productInfo });
            return ((ArchiveAuthorizationResult)(results[0]));
        }

        [SoapDocumentMethodAttribute("http://portal.example/Portal/V3.0/GetStandardSummaries", RequestNamespace = "http://portal.example/Portal/V3.0/", ResponseNamespace = "http://portal.example/Portal/V3.0/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public StandardSummary[] GetStandardSummaries()
        {
            // The operation takes no arguments, but Invoke still needs an array, so an empty one
            // is passed.
            object[] results = this.Invoke("GetStandardSummaries", new object[0]);
            return ((StandardSummary[])(results[0]));
        }

        [SoapDocumentMethodAttribute("http://portal.example/Portal/V3.0/GetApplicationNames", RequestNamespace = "http://portal.example/Portal/V3.0/", ResponseNamespace = "http://portal.example/Portal/V3.0/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ApplicationName[] GetApplicationNames()
        {
            // The single return value of the web method comes back as element 0.
            object[] results = this.Invoke("GetApplicationNames", new object[0]);
            return ((ApplicationName[])(results[0]));
        }
    }
}

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Bratania.Shell.Model.EvleRa
{
    /// <summary>
    /// The EBICS subscription rights the portal gives (GetEbicsBankingRight), as the product keeps
    /// them (BkEBankEbicsCapabilities.DroitAbonnement).
    /// </summary>
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class EbicsRights
    {
    }
}

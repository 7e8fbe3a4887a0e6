/*
 * Filters a portal status document down to the bilans that need attention. ExtractBilan parses
 * each AssesmentDocument's escaped XML text into child elements, removes StatusDetail entries that
 * are not KO or ANO with a listed CodeBilan, and unescapes nested CRM contents. It returns null
 * when no KO or ANO entry remains or on any exception; otherwise it returns a document that may be
 * the caller's own, edited in place.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace PmePaieEdiHelper.Core.EdiPortalServiceHelper
{
    public class EdiDsnDeclarationFile
    {
        public XmlDocument ExtractBilan(XmlDocument doc)
        {
            try
            {
                // Only entries whose CodeBilan is one of these strings survive the filter below.
                List<string> BilansToExact = new List<string>() { "11", "20", "61", "62", "93", "116" };
                var assesmentDocuments = doc.SelectSingleNode(".//AssesmentDocument[text() | child::*]");
                // Without an AssesmentDocument holding text or child nodes, the input is returned
                // untouched.
                if (assesmentDocuments != null && assesmentDocuments.HasChildNodes && doc != null)
                {
                    // For nested StatusDetails, the outer element's inner XML is reloaded as a new
                    // document rooted at the inner one, so //StatusDetails then names each
                    // StatusDetail's parent; if there is more than one inner root, LoadXml throws
                    // and the method returns null.
                    if (doc.SelectSingleNode("//StatusDetails/StatusDetails") != null)
                    {
                        var doc1 = doc.SelectSingleNode("//StatusDetails");
                        doc = new XmlDocument();
                        doc.LoadXml(doc1.InnerXml);
                    }
                    var lsit = doc.SelectNodes("//StatusDetails/StatusDetail");
                    for (int i = 0; i < lsit.Count; i++)
                    {
                        XmlElement element = (XmlElement)lsit.Item(i);
                        var b = element.SelectSingleNode("AssesmentDocument");

                        if (b != null)
                        {
                            //supprime <? xml version ="1.0">
                            var xmlCommentVersionIndex = System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf(b.InnerText, "?>");
                            // Drops everything up to and including the XML declaration's "?>", so
                            // 2 is added to skip those two characters, and parses the rest as markup.
                            if (xmlCommentVersionIndex >= 0)
                            {
                                b.InnerXml = b.InnerText.Substring(xmlCommentVersionIndex + 2);
                            }
                            else
                            {
                                b.InnerXml = b.InnerText;
                            }

                            var statusBilan = b.SelectSingleNode("StatusBilan");
                            var CodeBilan = b.SelectSingleNode("CodeBilan");
                            // Example: KO with code "20" stays; OK with code "20", or KO with an
                            // unlisted code, is removed from the first //StatusDetails.
                            if (statusBilan != null && ((statusBilan.InnerText == "ANO" || statusBilan.InnerText == "KO") && CodeBilan != null && BilansToExact.Contains(CodeBilan.InnerText)))
                            {
                            }
                            else
                            {
                                doc.SelectSingleNode("//StatusDetails").RemoveChild(element);
                            }
                            //traitemnt spécifique 
                            var contenu = b.SelectSingleNode("BilanBrut/enveloppeRoot/enveloppe/enveloppeContenu/crm/crmContenu/contenu");

                            // Removed entries still reach this step: the text up to "?>" is cut
                            // from contenu, then the rest is parsed into elements.
                            if (contenu != null)
                            {
                                //supprime <? xml version ="1.0">
                                xmlCommentVersionIndex = System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf(contenu.InnerText, "?>");
                                if (xmlCommentVersionIndex >= 0)
                                {
                                    contenu.InnerText = contenu.InnerText.Substring(xmlCommentVersionIndex + 2);
                                }
                                contenu.InnerXml = contenu.InnerText;
                            }
                        }
                    }
                    // Queried on the filtered tree, so the result is null unless a KO or ANO
                    // AssesmentDocument remains.
                    var listKO = doc.SelectSingleNode("//StatusDetails/StatusDetail/AssesmentDocument[StatusBilan='KO']");
                    var listANO = doc.SelectSingleNode("//StatusDetails/StatusDetail/AssesmentDocument[StatusBilan='ANO']");
                    if (listKO == null && listANO == null)
                    {
                        return null;
                    }
                }
                return doc;
            }

            catch
            {
                // Any XPath, parse or removal failure, including a null doc, yields null instead
                // of an exception.
                return null;
            }
        }
    }
}

using System.Xml;

namespace Valdera.Kernel.Xml
{
    public static class UbiXml
    {
        public static XmlDocument ParseXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>
        /// Puts the XML declaration (version, and encoding when given) at the head of the
        /// document, replacing any existing one.
        /// </summary>
        public static void SetHeader(XmlDocument doc, string version, string encoding)
        {
            XmlDeclaration declaration = doc.CreateXmlDeclaration(version, encoding, null);
            if (doc.FirstChild is XmlDeclaration)
            {
                doc.ReplaceChild(declaration, doc.FirstChild);
            }
            else
            {
                doc.InsertBefore(declaration, doc.FirstChild);
            }
        }
    }
}

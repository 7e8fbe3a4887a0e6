/*
 * Extension helpers for XML: typed deserialization, indented text output, XSLT transformation, and
 * zip-plus-Base64 packing. ZipXmlDocument compresses a document's root element into a one-entry
 * zip, Base64-encodes it and wraps it in a Zip element. UnZipXmlDocument reverses this by decoding
 * the document's text, unzipping the first entry and parsing it with the caller's encoding; the
 * private byte helpers do the zip work.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;

namespace PmePaieEdiHelper.Core.Helpers
{
    public static class XmlExtensions
    {
        public static T ConvertNode<T>(this XmlNode node) where T : class
        {
            // The node must match the root element XmlSerializer expects for T, or Deserialize
            // throws.
            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (XmlNodeReader reader = new XmlNodeReader(node))
            {
                return ser.Deserialize(reader) as T;
            }
        }

        public static string FormatXml(this XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            // Copying OuterXml into a fresh document lets the document overload do the indenting;
            // the node must be able to stand as a document root, such as an element.
            doc.LoadXml(node.OuterXml);
            return FormatXml(doc);
        }

        public static XmlDocument TransformByXSL(this XmlDocument doc, string stylesheet)
        {
            try
            {
                XslCompiledTransform xslt = new XslCompiledTransform();

                xslt.Load(stylesheet);

                using (MemoryStream myMemoryStream = new MemoryStream())
                {
                    XmlTextWriter writer = new XmlTextWriter(myMemoryStream, Encoding.UTF8);
                    xslt.Transform(doc.CreateNavigator(), writer);
                    myMemoryStream.Position = 0;

                    string xmloutput = new StreamReader(myMemoryStream).ReadToEnd();
                    writer.Close();
                    XmlDocument docTransformed = new XmlDocument();
                    // Turns escaped "&gt;" in the output back into ">" before parsing; the result
                    // must still be well-formed for LoadXml.
                    xmloutput = xmloutput.Replace("&gt;", ">");
                    docTransformed.LoadXml(xmloutput);
                    return docTransformed;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static string FormatXml(this XmlDocument doc)
        {
            StringBuilder sb = new StringBuilder();
            // The writer is disposed before sb is read, so all buffered output is flushed into the
            // string.
            using (XmlTextWriter xtw = new XmlTextWriter(new StringWriter(sb)))
            {
                xtw.Formatting = Formatting.Indented;
                doc.Save(xtw);
            }
            return sb.ToString();
        }
        public static XmlDocument UnZipXmlDocument(this XmlDocument doc, Encoding typeEncoding)
        {
            // InnerText joins all of the document's text, which for ZipXmlDocument output is the
            // Base64 string inside Zip.
            byte[] decompressedBytes = Convert.FromBase64String(doc.InnerText);
            decompressedBytes = UnzipBytes(decompressedBytes);
            string docString = typeEncoding.GetString(decompressedBytes);
            XmlDocument decompressedDocument = new XmlDocument();
            decompressedDocument.LoadXml(docString);
            return decompressedDocument;
        }

        public static XmlDocument ZipXmlDocument(this XmlDocument doc)
        {
            // Only the root element is packed, so an XML declaration or any nodes outside the root
            // are dropped.
            string docString = doc.DocumentElement.OuterXml;
            byte[] docBytes = Encoding.UTF8.GetBytes(docString);
            docBytes = ZipBytes(docBytes);
            string compressedBytesB64 = Convert.ToBase64String(docBytes, 0, docBytes.Length);
            XmlDocument tmp = new XmlDocument();
            // Base64 text uses only letters, digits, "+", "/" and "=", so it can sit inside the
            // element without escaping.
            tmp.LoadXml($"<Zip xmlns=\"http://sage.com/EdiPortal/V3.0/\">{compressedBytesB64}</Zip>");
            return tmp;
        }

        private static byte[] UnzipBytes(byte[] bytes)
        {
            using (MemoryStream msInput = new MemoryStream(bytes))
            {
                using (ZipInputStream zis = new ZipInputStream(msInput))
                {
                    using (MemoryStream msOutput = new MemoryStream())
                    {
                        // Moves to the first entry only; any further entries in the archive are
                        // ignored.
                        zis.GetNextEntry();
                        Transfer(zis, msOutput);
                        zis.Close();
                        msInput.Close();
                        msOutput.Close();
                        return msOutput.ToArray();
                    }
                }
            }
        }

        private static byte[] ZipBytes(byte[] bytes)
        {
            using (MemoryStream msOutput = new MemoryStream())
            {
                using (ZipOutputStream zos = new ZipOutputStream(msOutput))
                {
                    zos.PutNextEntry(new ZipEntry("document.xml"));
                    zos.Write(bytes, 0, bytes.Length);
                    zos.CloseEntry();
                    // Closing the zip stream writes the archive's central directory; ToArray still
                    // works on the closed MemoryStream.
                    zos.Close();
                    msOutput.Close();
                    return msOutput.ToArray();
                }
            }
        }

        private static void Transfer(Stream inStream, Stream outStream)
        {
            // Copies in 32768-byte chunks until Read returns 0, writing only the n bytes that each
            // read returned.
            byte[] buffer = new byte[32768];
            int n;
            while ((n = inStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                outStream.Write(buffer, 0, n);
            }
        }
    }
}

using System.IO;
using System.Text;
using System.Xml;

namespace Valdera.Kernel.IO
{
    /// <summary>
    /// Reading and writing whole files: text (UTF-8) and XML documents.
    /// </summary>
    public static class UbiFile
    {
        public static string LoadText(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        public static void SaveText(string path, string content)
        {
            File.WriteAllText(path, content, Encoding.UTF8);
        }

        public static XmlDocument LoadXmlDocument(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        /// <summary>
        /// Loads the document with the given name table, so that names are shared between the
        /// documents that use it.
        /// </summary>
        public static XmlDocument LoadXmlDocument(string path, XmlNameTable nameTable)
        {
            XmlDocument doc = new XmlDocument(nameTable);
            doc.Load(path);
            return doc;
        }

        public static void SaveXmlDocument(string path, XmlDocument doc)
        {
            doc.Save(path);
        }

        /// <summary>
        /// True when the directory, or one of its subdirectories, holds a file whose name ends
        /// with the given extension.
        /// </summary>
        public static bool DirectoryContainsFile(DirectoryInfo directory, string extension)
        {
            return directory.GetFiles("*" + extension, SearchOption.AllDirectories).Length > 0;
        }
    }
}

using System.Xml;
using Valdaza.Kernel.Core.FileManager;

namespace Valdaza.Kernel.Core.CoreInterface
{
    /// <summary>
    /// Callback of ValdazaResourceParser.ParseDocumentNode: told of each resource header and each
    /// include of a resource file, without the parser loading anything itself.
    /// </summary>
    public interface ValdazaResourceParserCB
    {
        /// <summary>A resource stored in its own file (chain resource) is declared.</summary>
        void LocateChainResourceHeader(FileEntry resourceFile, string chain, string id, string resType, XmlNode elt, string language, string device, string version, string themeName, string themeColor);

        /// <summary>A resource written inside the file is found: elt is its header, eltRes its content node.</summary>
        void LocateInternalResourceHeader(string id, string resType, XmlNode elt, XmlNode eltRes, string language, string device, string version, string themeName, string themeColor);

        /// <summary>An include of another resource file is found.</summary>
        void LocateIncludeNode(FileEntry resourceFile, string fileName);
    }
}

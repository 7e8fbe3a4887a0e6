using System.Xml;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Core.ResourceManager
{
    /// <summary>
    /// Reads the resource files of a master and builds their resources.
    /// </summary>
    public sealed class ValdazaResourceParser
    {
        private readonly ValdazaResourceManager _rm;

        public ValdazaResourceParser(ValdazaResourceManager rm)
        {
            _rm = rm;
        }

        public void LoadResourcesFile(FileEntry fentry, bool isReload, UbiHashtable loadResource, UbiHashtable loadFile, string siteName)
        {
        }

        public void ParseDocumentNode(FileEntry fentry, XmlDocument doc, ValdazaResourceParserCB cb)
        {
        }

        public void LoadResourceChilds(ValdazaResource root, ValdazaResource parent, string resType, XmlNode firstChildNode, XmlNode controlInformation)
        {
        }

        public ValdazaResource LoadChainResource(FileEntry fentry, string chain, string id, string resType, XmlNode elt, bool isReload, string language, string device, string version, string themeName, string themeColor, UbiHashtable loadFile)
        {
            return null;
        }

        public ValdazaResource LoadChainResources(FileEntry parentFile, string chain, string id, string resType, XmlNode elt, bool isReload, string fileName, string siteName, string language, string device, string version, string themeName, string themeColor, UbiHashtable loadFile)
        {
            return null;
        }
    }
}

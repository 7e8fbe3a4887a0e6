using System;
using System.Reflection;
using System.Xml;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.Error;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;

namespace Valdaza.Kernel.Core.ResourceManager
{
    /// <summary>
    /// Reads the tag files of a master and builds their resources. A resource file has the root
    /// &lt;valdaza-resource:resources&gt;; under it, one group per resource type
    /// (&lt;valdaza-resource:pages&gt;...) or the resources themselves, and
    /// &lt;valdaza-resource:include file="..."/&gt; for other resource files. A resource is
    /// &lt;valdaza-resource:page name="home" language=".." device=".." version=".." themeName=".."
    /// themeColor=".."&gt; holding its tag (&lt;valdaza-render:page&gt;) and the child tags; with a
    /// resource="file:path" attribute it is instead kept alone in that file (a chain file, whose root
    /// is the resource's tag).
    /// </summary>
    public sealed class ValdazaResourceParser
    {
        private readonly ValdazaResourceManager _rm;

        public ValdazaResourceParser(ValdazaResourceManager rm)
        {
            _rm = rm;
        }

        #region files

        /// <summary>
        /// Loads a resource file: its resources (reused when the file is reloaded, dropped from the
        /// cache when they left it), its chain resources and the files it includes. A file already
        /// in loadFile is skipped.
        /// </summary>
        public void LoadResourcesFile(FileEntry fentry, bool isReload, UbiHashtable loadResource, UbiHashtable loadFile, string siteName)
        {
            if (!_markLoading(fentry, loadFile))
            {
                return;
            }
            XmlDocument doc = _loadDocument(fentry);

            UbiArrayList previous = new UbiArrayList();
            if (fentry.ResourceList != null)
            {
                foreach (object obj in fentry.ResourceList)
                {
                    if (obj is ValdazaResource)
                    {
                        previous.Add(obj);
                    }
                }
            }
            fentry.CleanResourceList();

            ParseDocumentNode(fentry, doc, new LoadCB(this, fentry, isReload, loadResource, loadFile, siteName, previous));

            foreach (ValdazaResource old in previous)
            {
                if (fentry.ResourceList == null || !fentry.ResourceList.Contains(old))
                {
                    old.MarkForRemoval();
                    _rm.RemoveResourceFromCache(old);
                }
            }
            _markLoaded(fentry);
        }

        /// <summary>
        /// Walks a resource file and tells the callback of each resource header, chain header and
        /// include, without loading anything.
        /// </summary>
        public void ParseDocumentNode(FileEntry fentry, XmlDocument doc, ValdazaResourceParserCB cb)
        {
            XmlElement root = doc.DocumentElement;
            if (root == null || root.LocalName != ValdazaResourceStrings.MAIN_TAG)
            {
                throw ErrorHelper.GetValdazaError(null, ResourceLocalizedStringsBase.ERR_INVALID_XMLDOC + " : " + fentry.LocalPath);
            }
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement elt = node as XmlElement;
                if (elt == null)
                {
                    continue;
                }
                if (elt.LocalName == ValdazaResourceStrings.RESOURCE_INCLUDE)
                {
                    string file = _attr(elt, ValdazaResourceStrings.ATTR_FILE);
                    if (file == null)
                    {
                        throw ErrorHelper.GetValdazaError(null, string.Format(ResourceLocalizedStringsBase.ERR_FILE_ATTRIBUTE_MANDATORY, ValdazaResourceStrings.ATTR_FILE) + " : " + fentry.LocalPath);
                    }
                    cb.LocateIncludeNode(fentry, file);
                }
                else if (_isResourceType(elt.LocalName))
                {
                    _locateResource(fentry, elt, cb);
                }
                else if (elt.LocalName.EndsWith("s") && _isResourceType(elt.LocalName.Substring(0, elt.LocalName.Length - 1)))
                {
                    foreach (XmlNode resNode in elt.ChildNodes)
                    {
                        if (resNode is XmlElement)
                        {
                            _locateResource(fentry, (XmlElement)resNode, cb);
                        }
                    }
                }
            }
        }

        private void _locateResource(FileEntry fentry, XmlElement elt, ValdazaResourceParserCB cb)
        {
            string resType = elt.LocalName;
            string id = _attr(elt, ValdazaResourceStrings.ATTR_NAME) ?? _attr(elt, ValdazaResourceStrings.ATTR_ID);
            if (id == null)
            {
                throw ErrorHelper.GetValdazaError(null, ResourceLocalizedStringsBase.ERR_MISSING_ID + " : " + resType + " (" + fentry.LocalPath + ")");
            }
            string language = _attr(elt, ValdazaResourceStrings.ATTR_LANGUAGE);
            string device = _attr(elt, ValdazaResourceStrings.ATTR_DEVICE);
            string version = _attr(elt, ValdazaResourceStrings.ATTR_VERSION);
            string themeName = _attr(elt, ValdazaResourceStrings.ATTR_THEME_NAME);
            string themeColor = _attr(elt, ValdazaResourceStrings.ATTR_THEME_COLOR);
            string chain = _attr(elt, ValdazaResourceStrings.ATTR_RESOURCE);
            if (chain != null)
            {
                cb.LocateChainResourceHeader(fentry, chain, id, resType, elt, language, device, version, themeName, themeColor);
                return;
            }
            XmlElement eltRes = null;
            foreach (XmlNode child in elt.ChildNodes)
            {
                eltRes = child as XmlElement;
                if (eltRes != null)
                {
                    break;
                }
            }
            cb.LocateInternalResourceHeader(id, resType, elt, eltRes, language, device, version, themeName, themeColor);
        }

        /// <summary>
        /// Loads a chain file: the resource it holds (the file's chain resource, reused when the file
        /// is reloaded). The caller puts a newly loaded resource (LoadCount 1) in the cache.
        /// </summary>
        public ValdazaResource LoadChainResource(FileEntry fentry, string chain, string id, string resType, XmlNode elt, bool isReload, string language, string device, string version, string themeName, string themeColor, UbiHashtable loadFile)
        {
            ValdazaResource res = fentry.ChainResource;
            if (res == null)
            {
                res = _newResource(resType, id);
                _setVariant(res, language, device, version, themeName, themeColor);
            }
            res.Chain = chain;
            if (!_rm.ShouldLoad(res, fentry.SiteName) || !_markLoading(fentry, loadFile))
            {
                return res;
            }
            XmlDocument doc = _loadDocument(fentry);
            fentry.ChainResource = res;
            _load(res, doc.DocumentElement);
            _markLoaded(fentry);
            return res;
        }

        /// <summary>
        /// Loads every variant of a chain file (chain is "file:path", the path being searched for
        /// the site by the file manager), puts the new resources in the cache and returns the first
        /// one; null when no file is found.
        /// </summary>
        public ValdazaResource LoadChainResources(FileEntry parentFile, string chain, string id, string resType, XmlNode elt, bool isReload, UbiHashtable loadResource, string siteName, string language, string device, string version, string themeName, string themeColor, UbiHashtable loadFile)
        {
            string path = new ValdazaResourceLocator(chain).Name;
            if (parentFile != null && (parentFile.ChainedFile == null || !parentFile.ChainedFile.Contains(path)))
            {
                parentFile.AddInclude(path);
            }
            ValdazaResource first = null;
            for (FileEntry fentry = _rm.FileManager.TryGetFileEntries(path, siteName); fentry != null; fentry = (FileEntry)fentry.NextNode)
            {
                // A chain file already loaded is reloaded on its own when it changes.
                ValdazaResource res = fentry.ChainResource;
                if (res == null || fentry.IsFirstLoad)
                {
                    res = LoadChainResource(fentry, chain, id, resType, elt, isReload, language, device, version, themeName, themeColor, loadFile);
                    if (res.LoadCount == 1)
                    {
                        _rm.AddResourceToCache(res);
                    }
                    _loaded(res, loadResource);
                }
                if (first == null)
                {
                    first = res;
                }
            }
            return first;
        }

        #endregion

        #region tags

        /// <summary>
        /// Builds the content of an element: the attributes of its tag (controlInformation, when
        /// given) and one child element per child tag, recursively. root is the resource being
        /// loaded and resType its type, whose tag prefix applies to unprefixed tags.
        /// </summary>
        public void LoadResourceChilds(ValdazaResource root, ValdazaResource parent, string resType, XmlNode firstChildNode, XmlNode controlInformation)
        {
            _loadChilds(root, parent, resType, firstChildNode, controlInformation);
        }

        private void _loadChilds(ValdazaResource root, ValdazaElement parent, string resType, XmlNode firstChildNode, XmlNode controlInformation)
        {
            if (controlInformation != null)
            {
                parent.FilePosition = _position(root, controlInformation);
                _setAttributes(parent, controlInformation);
            }
            for (XmlNode node = firstChildNode; node != null; node = node.NextSibling)
            {
                if (!(node is XmlElement))
                {
                    continue;
                }
                // The "data" element of a datasource is its data, not a tag.
                if (parent == root && resType == ValdazaResourceStrings.DATASOURCE_RESOURCE && node.LocalName == ValdazaResourceStrings.DATASOURCE_TAG)
                {
                    root.SetDataSource(node.LocalName, node);
                    continue;
                }
                ValdazaElement child = _newElement(root, parent, resType, (XmlElement)node);
                parent.AddChildElement(child);
                _loadChilds(root, child, resType, node.FirstChild, node);
                string name = child.Identifier;
                if (!string.IsNullOrEmpty(name))
                {
                    root.CheckNameUniq(name);
                    _rm.UpdateAutoId(name, child);
                }
            }
            parent.FreezeChildren();
        }

        private static void _setAttributes(ValdazaElement elt, XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                if (attr.Prefix == "xmlns" || attr.Name == "xmlns" || attr.Prefix == "xsi")
                {
                    continue;
                }
                elt.SetAttribute(attr.LocalName, attr.Value);
            }
        }

        /// <summary>
        /// The element of a tag: the class registered in the world under "prefix:tag", else the class
        /// the resource kind of the prefix names (package + class prefix + tag).
        /// </summary>
        private ValdazaElement _newElement(ValdazaResource root, ValdazaElement parent, string resType, XmlElement node)
        {
            string prefix = node.Prefix.Length > 0 ? node.Prefix : node.NamespaceURI;
            ValdazaElement.Factory factory = null;
            if (prefix.Length > 0)
            {
                factory = _world.LookupDomain(prefix + ":" + node.LocalName) as ValdazaElement.Factory;
            }
            if (factory == null)
            {
                ValdazaResourceFactory kind = null;
                foreach (ValdazaResourceFactory f in _world.ResourceFactories)
                {
                    if (f.ResourcePrefix == prefix)
                    {
                        kind = f;
                        break;
                    }
                }
                factory = _classFactory(kind ?? _world.GetResourceFactory(resType), node.LocalName);
            }
            if (factory == null)
            {
                throw ErrorHelper.GetValdazaError(null, string.Format(ResourceLocalizedStringsBase.ERR_CANT_FIND_TAG_INCHILD, node.Name, parent.Type), _position(root, node));
            }
            return (ValdazaElement)factory.CreateObject(parent);
        }

        /// <summary>
        /// A new resource of the type ("render" being the former name of "page"), named id: the
        /// class registered in the world under the type, else the one its resource kind names.
        /// </summary>
        private ValdazaResource _newResource(string resType, string id)
        {
            ValdazaResourceFactory kind = _world.GetResourceFactory(resType);
            resType = kind.ResourceName;
            ValdazaElement.Factory factory = _world.LookupDomain(resType) as ValdazaElement.Factory
                ?? _classFactory(kind, resType);
            ValdazaResource res = factory == null ? null : factory.CreateObject(null) as ValdazaResource;
            if (res == null)
            {
                throw ErrorHelper.GetValdazaError(null, string.Format(ResourceLocalizedStringsBase.ERR_FAILED_ALLOC_RES, resType, id));
            }
            res.ResourceType = resType;
            res.Name = id;
            return res;
        }

        /// <summary>
        /// The factory (static FACTORY field) of the class named by the kind's package and class
        /// prefix for the tag, as ValdazaFactory.NewInstance names classes; null when there is none.
        /// </summary>
        private static ValdazaElement.Factory _classFactory(ValdazaFactory kind, string tagName)
        {
            string className = tagName;
            if (className.IndexOf(kind.ClassPrefix) == 0)
            {
                className = UbiString.SubString(className, kind.ClassPrefix.Length);
            }
            if (!kind.ClassPrefix.EndsWith("-") && !kind.ClassPrefix.EndsWith("_"))
            {
                className = className.Substring(0, 1).ToUpper() + className.Substring(1);
            }
            Type type = UbiReflect.LookupType(kind.PackagePath + "." + kind.ClassPrefix + className);
            FieldInfo field = type == null ? null : type.GetField("FACTORY", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
            return field == null ? null : field.GetValue(null) as ValdazaElement.Factory;
        }

        #endregion

        #region private

        private ValdazaWorld _world
        {
            get { return _rm.Server.World; }
        }

        private bool _isResourceType(string name)
        {
            return name == "render" || _world.ResourceFactories.Lookup(name) != null;
        }

        private static string _attr(XmlElement elt, string name)
        {
            string value = elt.GetAttribute(name);
            return value.Length == 0 ? null : value;
        }

        private static void _setVariant(ValdazaResource res, string language, string device, string version, string themeName, string themeColor)
        {
            res.Locale = language;
            res.Device = device;
            res.Version = version;
            res.ThemeName = themeName;
            res.ThemeColor = themeColor;
        }

        private static ValdazaFilePosition _position(ValdazaResource root, XmlNode node)
        {
            string source = root.FileEntry == null ? null : root.FileEntry.LocalPath;
            IXmlLineInfo line = node as IXmlLineInfo;
            return line == null ? new ValdazaFilePosition(source, 0, 0, node.Name) : new ValdazaFilePosition(source, line.LineNumber, line.LinePosition, node.Name);
        }

        /// <summary>False when the file is already loaded in this pass; else records it.</summary>
        private static bool _markLoading(FileEntry fentry, UbiHashtable loadFile)
        {
            string key = fentry.LocalPath.ToLower();
            if (loadFile[key] != null)
            {
                return false;
            }
            loadFile[key] = fentry;
            return true;
        }

        private static void _markLoaded(FileEntry fentry)
        {
            fentry.IncLoadCount();
            fentry.UpdateLastLoadStamp();
            fentry.MustBeLoad = true;
            fentry.NeedsReload = false;
        }

        private XmlDocument _loadDocument(FileEntry fentry)
        {
            XmlDocument doc = new LineInfoDocument(_rm.NameTable);
            doc.Load(fentry.LocalPath);
            if (_rm.Counters != null)
            {
                _rm.Counters.DoGlobalEvent(ValdazaCounter.EVT_LOAD_XML_FILE);
            }
            UbiValdazaPerfMonitor.IncrementLoadXmlFile(fentry.SiteName);
            return doc;
        }

        /// <summary>
        /// A tag file whose elements keep their line and column (the tags' positions: debugger
        /// breakpoints, errors).
        /// </summary>
        private sealed class LineInfoDocument : XmlDocument
        {
            private IXmlLineInfo _reader;

            public LineInfoDocument(XmlNameTable nameTable) : base(nameTable)
            {
            }

            public override void Load(XmlReader reader)
            {
                _reader = reader as IXmlLineInfo;
                base.Load(reader);
            }

            public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
            {
                return new LineInfoElement(prefix, localName, namespaceURI, this, _reader);
            }
        }

        private sealed class LineInfoElement : XmlElement, IXmlLineInfo
        {
            public LineInfoElement(string prefix, string localName, string namespaceURI, XmlDocument doc, IXmlLineInfo reader)
                : base(prefix, localName, namespaceURI, doc)
            {
                if (reader != null)
                {
                    LineNumber = reader.LineNumber;
                    LinePosition = reader.LinePosition;
                }
            }

            public int LineNumber { get; }

            public int LinePosition { get; }

            public bool HasLineInfo()
            {
                return LineNumber > 0;
            }
        }

        /// <summary>
        /// (Re)loads the content of a resource from its node, or only marks it for a delayed load.
        /// </summary>
        private void _load(ValdazaResource res, XmlNode node)
        {
            res.Reload();
            if (ValdazaEnvironment.DelayedLoadEnabled)
            {
                res.DelayLoad = true;
            }
            else
            {
                res.UpdateFromXmlNode(_rm, node);
                res.LoadChilds();
            }
            _rm.CheckResourceUniq(res);
        }

        private void _loaded(ValdazaResource res, UbiHashtable loadResource)
        {
            if (_rm.LoaderMonitor != null)
            {
                _rm.LoaderMonitor.LoadResource(res.Identifier + " " + res.VariantString);
            }
            if (loadResource != null && res.Identifier != null)
            {
                loadResource[res.Identifier] = res;
            }
        }

        /// <summary>
        /// Callback of LoadResourcesFile: loads each resource of the file, each chain file and each
        /// included file.
        /// </summary>
        private sealed class LoadCB : ValdazaResourceParserCB
        {
            private readonly ValdazaResourceParser _parser;
            private readonly FileEntry _fentry;
            private readonly bool _isReload;
            private readonly UbiHashtable _loadResource;
            private readonly UbiHashtable _loadFile;
            private readonly string _siteName;
            private readonly UbiArrayList _previous;

            public LoadCB(ValdazaResourceParser parser, FileEntry fentry, bool isReload, UbiHashtable loadResource, UbiHashtable loadFile, string siteName, UbiArrayList previous)
            {
                _parser = parser;
                _fentry = fentry;
                _isReload = isReload;
                _loadResource = loadResource;
                _loadFile = loadFile;
                _siteName = siteName;
                _previous = previous;
            }

            public void LocateChainResourceHeader(FileEntry resourceFile, string chain, string id, string resType, XmlNode elt, string language, string device, string version, string themeName, string themeColor)
            {
                _parser.LoadChainResources(resourceFile, chain, id, resType, elt, _isReload, _loadResource, _siteName, language, device, version, themeName, themeColor, _loadFile);
            }

            public void LocateInternalResourceHeader(string id, string resType, XmlNode elt, XmlNode eltRes, string language, string device, string version, string themeName, string themeColor)
            {
                ValdazaResource res = _parser._newResource(resType, id);
                _setVariant(res, language, device, version, themeName, themeColor);
                res.FileEntry = _fentry;
                foreach (ValdazaResource old in _previous)
                {
                    if (old.FullKey == res.FullKey)
                    {
                        res = old;
                        break;
                    }
                }
                _fentry.AddResource(res);
                if (!_parser._rm.ShouldLoad(res, _fentry.SiteName))
                {
                    return;
                }
                _parser._load(res, elt);
                if (res.LoadCount == 1)
                {
                    _parser._rm.AddResourceToCache(res);
                }
                _parser._loaded(res, _loadResource);
            }

            public void LocateIncludeNode(FileEntry resourceFile, string fileName)
            {
                if (resourceFile.ChainedFile == null || !resourceFile.ChainedFile.Contains(fileName))
                {
                    resourceFile.AddInclude(fileName);
                }
                for (FileEntry fe = _parser._rm.FileManager.TryGetFileEntries(fileName, _siteName); fe != null; fe = (FileEntry)fe.NextNode)
                {
                    if (fe.IsFirstLoad)
                    {
                        _parser.LoadResourcesFile(fe, false, _loadResource, _loadFile, _siteName);
                    }
                }
            }
        }

        #endregion
    }
}

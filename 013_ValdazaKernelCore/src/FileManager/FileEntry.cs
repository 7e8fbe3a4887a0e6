/*
 * Represents one resource file in the file manager's directory tree and the resources it holds.
 * Each entry carries variant attributes (site, language, device, version, theme) that combine into
 * a variant key and can be looked up by name. Its resources are gathered in ResourceList and
 * written out as XML by SaveFileEntry: a main file groups them under per-type container elements,
 * while a chain file must hold exactly one resource, which becomes the document root. Paths are
 * built from the parent DirEntry. The image size and content hash are cached until Invalidate or
 * NeedsReload clears them.
 */
using System;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Drawing;
using System.IO;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.IO;
using Valdera.Kernel.Cryptography;
using Valdaza.Kernel.Tools.Image;
using Valdaza.Kernel.Tools.Log;
using Valdera.Kernel.DateTime;

using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Globalization;

namespace Valdaza.Kernel.Core.FileManager
{
    #region FileEntry

    /// <summary>
    /// Resource file entry of the file manager.
    /// </summary>
    public class FileEntry : Entry, UbiCustomizable, UbiLinkedNode
    {
        /// <summary>
        /// Readonly and not assigned in either constructor, so it stays -1; it is only read by the
        /// long ToString listing.
        /// </summary>
        private readonly long       _extKey     = -1L;
        /// <summary>
        /// Counts loads reported through IncLoadCount; IsFirstLoad is true while it is zero, and
        /// Clone and UpdateFrom carry it over.
        /// </summary>
        private int                 _loadCount;
        /// <summary>
        /// Both constructors start this as true, so a new entry reports NeedsReload until a caller
        /// clears it.
        /// </summary>
        private bool                _needReload;
        /// <summary>
        /// -1 is the default until a caller assigns an index.
        /// </summary>
        public  int                 ImageIndex  { get; set; } = -1;


        // ----------------------------------------------------------------
        #region constructor, clone

        public FileEntry(string path, DirEntry parentEntry) : base(path, parentEntry)
        {
            // Both constructors set the same defaults: every variant attribute is null except
            // SiteName, which becomes "_global", and ResourceList stays null until AddResource
            // creates it.
            _imageInfo             = null;
            _needReload            = true;

            ThemeName              = null;
            ThemeColor             = null;
            Language               = null;
            LanguageCountry        = null;
            LanguageVariant        = null;

            Version                = null;
            Device                 = null;
            SiteName               = "_global";
            VersionSecondaryKey    = null;

            ResourceList           = null;
        }

        /// <summary>
        /// Used by Clone, which sets _path through its object initializer; no parent is set, so
        /// LocalPath and ProjectPath of such an entry return _path unchanged.
        /// </summary>
        public FileEntry()
        {
            _imageInfo             = null;
            _needReload            = true;

            ThemeName              = null;
            ThemeColor             = null;
            Language               = null;
            LanguageCountry        = null;
            LanguageVariant        = null;

            Version                = null;
            Device                 = null;
            SiteName               = "_global";
            VersionSecondaryKey    = null;

            ResourceList           = null;
        }


        /// <summary>
        /// Carries over only the resource list reference, the load count and the path, and marks
        /// the copy with IsFreshClone. Variant attributes keep the constructor defaults and the
        /// clone has no parent, so its paths are just _path.
        /// </summary>
        public FileEntry Clone()
        {
            FileEntry newEntry =
                new FileEntry()
                    {
                        ResourceList     = ResourceList,
                        _loadCount       = _loadCount,
                        IsFreshClone     = true,
                        _path            = _path
                    };

            return newEntry;
        }

        

        #endregion // constructor clone



    	// ----------------------------------------------------------------
		#region locale 

     	/// <summary>
		/// Get the locale string 
		/// </summary>
		public string               Locale
		{
			// Joins the non-empty parts with underscores, e.g. Language "fr", LanguageCountry
			// "CA", LanguageVariant "" gives "fr_CA". A null Language yields null whatever the
			// other parts hold, while an empty Language with country "CA" yields "_CA".
			get
			{
				string str = Language ;
				if (str == null)
				{
					return null ;
				}

                StringBuilder buffer = new StringBuilder(10) ;
				buffer.Append(str) ;
				
				// Adding country
				if ((str = LanguageCountry) != null  &&  str.Length > 0)
				{
					buffer.Append("_") ;
					buffer.Append(str) ;
				}

				// Adding variant
				if ((str = LanguageVariant) != null  &&  str.Length > 0)
				{
					buffer.Append("_") ;
					buffer.Append(str) ;
				}
				
				return buffer.ToString() ;
			}
		}
        public string               Language         { get; set; }
        public string               LanguageCountry  { get; set; }
        public string               LanguageVariant  { get; set; }
        public string               ThemeName        { get; set; }
        public string               ThemeColor       { get; set; }

        private UbiTimestamp        _lastModified;
        public  UbiTimestamp        LastModifiedStamp
        {
            get
            {
                // Computed lazily. When the file is missing, UpdateLastModified leaves the field
                // null, so every later read tries again.
                if (_lastModified == null)
                {
                    UpdateLastModified();
                }
                return _lastModified;
            }
        }
        /// <summary>
        /// Only UpdateLastLoadStamp assigns this, so it is null until that method runs the first
        /// time.
        /// </summary>
        public  UbiTimestamp        LastLoadStamp    { get; private set; }

        public void UpdateLastLoadStamp()
        {
            LastLoadStamp   = new UbiTimestamp();
        }

        #endregion 



        
        // ----------------------------------------------------------------
        #region version 

        public string       Version             { get; set; }
        public string       Device              { get; set; }
        public string       SiteName            { get; set; }
        public string       VersionSecondaryKey { get; set; }

        #endregion // version 




        // ----------------------------------------------------------------
        public DirEntry ParentDirectory
        {
            get { return _parentEntry; }
        }



        // ----------------------------------------------------------------
        public FileMetaInfo FileMetaInfo { get; }

        public string VariantKey
        {
            get
            {
                // C# concatenates null as an empty string, so SiteName "_global" and Language "fr"
                // with the other six parts null gives "_global#fr######". VersionSecondaryKey is
                // not part of the key.
                return SiteName + "#" + Language + "#" + LanguageCountry + "#" + LanguageVariant + "#" + Device + "#" + Version + "#" + ThemeName + "#" + ThemeColor ;
            }
        }



        // ----------------------------------------------------------------
        public string Key
        { 
            // Same value as ProjectPath.
            get { return ProjectPath ; }
        }



        // ----------------------------------------------------------------
        #region chain resource

        private ValdazaResource _resource;


        /// <summary>
        /// Setting this replaces the whole resource list with the given resource and sets
        /// IsChainResource to match.
        /// </summary>
        public ValdazaResource ChainResource
        {
            get
            {
                return _resource;
            }

            set
            {
                // The flag is set before CleanResourceList and AddResource run. AddResource
                // rejects a second resource only when IsChainResource is true, and the list was
                // just nulled, so the new resource is always the first one.
                _resource = value;

                if (value != null)
                {
                    IsChainResource = true;
                }
                else
                {
                    IsChainResource = false;
                }

                CleanResourceList();
                AddResource(value);
            }
        }




        /// <summary>
        /// Backs NextNode and SetNextNode, which link file entries into a chain.
        /// </summary>
        private FileEntry _nextFile;
        public  bool      IsChainResource { get; set; }

        #endregion // chain resource



        // ----------------------------------------------------------------
        private bool _isUriOnly()
        {
            string localPath = LocalPath;

            if (localPath.IndexOf("http") == 0 || localPath.IndexOf("file") == 0)
            {
                return true;
            } 
            else
            {
                return false;
            }
        }


        public void UpdateLastModified()
        {
            // Cleared first, so the timestamp stays null when there is no local path, the path is
            // a URI or the file does not exist.
            _lastModified = null;

            if (LocalPath != null && false == _isUriOnly())
            {
                FileInfo info = new FileInfo(LocalPath);
                if (info.Exists)
                {
                    // The file's last write time on disk becomes the timestamp.
                    _lastModified = new UbiTimestamp(info.LastWriteTime);
                }
            }
        }



        // ----------------------------------------------------------------
        public void UpdateFrom(FileEntry other)
        {
            // Assigns the fields directly rather than through the ChainResource setter, so the
            // other entry's ResourceList is reused as it is instead of being rebuilt. _path,
            // _nextFile, _needReload and the cached image info and hash are left unchanged.
            MustBeLoad              = other.MustBeLoad;

            _resource               = other._resource;
            IsChainResource         = other.IsChainResource;
            _parentEntry            = other._parentEntry;

            Language                = other.Language;
            LanguageCountry         = other.LanguageCountry;
            LanguageVariant         = other.LanguageVariant;
            ThemeColor              = other.ThemeColor;
            ThemeName               = other.ThemeName;

            Version                 = other.Version;
            VersionSecondaryKey     = other.VersionSecondaryKey;
            Device                  = other.Device;
            SiteName                = other.SiteName;
            ResourceList            = other.ResourceList;
            _loadCount              = other._loadCount;
        }

        /// <summary>
        /// Dropping both caches makes the next GetImageInfo and Hash calls read the file again.
        /// </summary>
        public void Invalidate()
        {
            _imageInfo = null;
            _hash = null;
        }


        public bool NeedsReload
        {
            get { return _needReload; }

            set
            {
                // Only setting true invalidates the caches; setting false just clears the flag.
                if (value == true)
                {
                    Invalidate();
                }

                _needReload = value;
            }         
        }



        public bool MustBeLoad { get; set; }
        /// <summary>
        /// Each call advances the count that IsFirstLoad checks.
        /// </summary>
        public void IncLoadCount()
        {
            _loadCount++;
        }
        public bool IsFirstLoad
        {
            get { return _loadCount == 0; }
        }


        /// <summary>
        /// Maps the ValdazaResourceStrings property names to the matching variant attribute. An
        /// unknown name returns null, and a null pName throws because Equals is called on it.
        /// </summary>
        public string GetProperties(string pName)
        {
            if (pName.Equals(ValdazaResourceStrings.SITENAME))             return SiteName;
            if (pName.Equals(ValdazaResourceStrings.DEVICE))               return Device;
            if (pName.Equals(ValdazaResourceStrings.VERSION))              return Version;
            if (pName.Equals(ValdazaResourceStrings.LANGUAGE))             return Language;
            if (pName.Equals(ValdazaResourceStrings.LANGUAGE_COUNTRY))     return LanguageCountry;
            if (pName.Equals(ValdazaResourceStrings.LANGUAGE_VARIANT))     return LanguageVariant;
            if (pName.Equals(ValdazaResourceStrings.THEME_COLOR))          return ThemeColor;
            if (pName.Equals(ValdazaResourceStrings.THEME_NAME))           return ThemeName;
            if (pName.Equals(ValdazaResourceStrings.VERSIONSECKEY))        return VersionSecondaryKey;

            return null;
        }



        // ----------------------------------------------------------------
        public UbiLinkedNode NextNode
        {
            // Returns the stored FileEntry typed as the interface; null at the end of the chain.
            get { return _nextFile; }
        }

        public void SetNextNode(UbiLinkedNode node)
        {
            // A node that is not a FileEntry throws InvalidCastException; null is accepted and
            // ends the chain.
            _nextFile = (FileEntry)node;
        }
        

        
        #region ToString *

        /// <summary>
        /// Uses the short one-line form, rendered through a LogHelper.
        /// </summary>
        public override string ToString()
        {
            LogHelper log = new LogHelper(4);
            ToString(true, log);

            return log.ToString();
        }

        /// <summary>
        /// In long mode each field goes on its own indented line and the method returns early. In
        /// short mode it writes flags, the secondary version key and the three paths on one line,
        /// then ends it with NewLine.
        /// </summary>
        public override void ToString(bool shortMode, LogHelper log)
        {
            if (shortMode == false)
            {
                log.AppendLn("FileEntry :");
                log.IncIndent();
                log.AppendLn("   Local path       : " + LocalPath);
                log.AppendLn("   Url path         : " + UrlPath);
                log.AppendLn("   Project path     : " + ProjectPath);

                log.AppendLn("   siteName         : " + SiteName);
                log.AppendLn("   verSecKey        : " + VersionSecondaryKey);
                log.AppendLn("   theme name       : " + ThemeName);
                log.AppendLn("   theme color      : " + ThemeColor);
                log.AppendLn("   language country : " + LanguageCountry);
                log.AppendLn("   language variant : " + LanguageVariant);
                log.AppendLn("   version          : " + Version);
                log.AppendLn("   device           : " + Device);
                log.AppendLn("   lastmod          : " + _lastModified);
                log.AppendLn("   extKey           : " + _extKey);
                log.AppendLn("   needReload       : " + _needReload.ToString());
                log.AppendLn("   isChain          : " + IsChainResource.ToString());

                return;
            }
            
            log.Append("loadCount:"); log.Append(10, _loadCount.ToString());
            log.Append("mustBeLoad:"); log.Append(10, MustBeLoad.ToString()); 
            log.Append("needReload:"); log.Append(10, _needReload.ToString());
            log.Append("variant : "); log.Append(10, VersionSecondaryKey); log.Append("\t");
            log.Append("isChain : "); log.Append(10, IsChainResource.ToString()); log.Append("\t");

            log.Append(LocalPath); log.Append(", ");
            log.Append(ProjectPath); log.Append(", ");
            log.Append(UrlPath);

            log.NewLine();
        }
        #endregion // ToString *



        // ----------------------------------------------------------------
        #region save and remove file selected

        /// <summary>
        /// true when the entry has been saved, not as a backup
        /// </summary>
        public bool IsFreshSave { get; set; }

        /// <summary>
        /// Deletes the file at LocalPath. A missing path throws, while a path whose file is already
        /// gone does nothing.
        /// </summary>
        public void RemoveFileEntry()
        {
            string path = LocalPath;

            if (path == null)
                throw new UbiException("error, file entry with no local path");

            if (File.Exists(path))
                File.Delete(path);                     
        }

        /// <summary>
        /// true when the entry has been created by Clone
        /// </summary>
        public bool IsFreshClone { get; set; }



        /// <summary>
        /// Picks the XML layout from IsChainResource; both branches set that flag again to the
        /// layout they produce.
        /// </summary>
        public XmlDocument _updateXml(ValdazaWorld world)
        {
            if (IsChainResource)
            {
                return _updateXmlForValdazaChainFile(world);
            }
            else
            {
                 return _updateXmlForValdazaMainFile(world);
            }
        }



        /// for main file
        /// <resources>
        ///     <valdaza value="1.0" />        
        ///         resourceList
        /// </resources>
        ///         
        ///  
        private XmlDocument _updateXmlForValdazaMainFile(ValdazaWorld world)
        {
            string prefix = ValdazaResourceStrings.RESOURCE_PREFIX_SHORT;

             // The root element is created in the RESOURCE_PREFIX_SHORT namespace and filled by
             // the world before any resources are added.
             XmlDocument doc = ValdazaWorld.InitValdazaDocument();
            XmlElement   elm = doc.CreateElement(prefix, ValdazaResourceStrings.MAIN_TAG, prefix);

            doc.AppendChild(elm);
            world.FillRootElm(doc, elm, "na", "", "1.0");
            IsChainResource = false;


            // get all resource by resource name
            UbiOrderedMap.Builder map  = new UbiOrderedMap.Builder(UbiMap.MakeDomain(UbiString.DefaultDomain, UbiString.DefaultDomain, true));
            

            if (ResourceList != null)
            {
                // The lock keeps AddResource and CleanResourceList from changing the list while it
                // is being grouped.
                lock (ResourceList.SyncRoot)
                {
                    foreach (object elem in ResourceList)
                    {
                        // Any element that is not a ValdazaResource throws, including a null
                        // element, because the as cast yields null.
                        ValdazaResource res = elem as ValdazaResource;
                        if (res != null)
                        {
                            string resKey = res.ResourceType;

                            UbiArrayList list = (UbiArrayList)map.Lookup(resKey);

                            if (list == null)
                            {
                                list = new UbiArrayList();
                                map.Add(resKey, list);
                            }

                            list.Add(res);    
                        }
                        else
                        {
                            throw new UbiException(EngineLocalizedStringsBase.ERR_INVALID_OBJECT_IN_SAVE);
                        }
                    }
                }
                

                // for each resources type add its elements to the document
                foreach (ValdazaResourceFactory resourceTag in world.ResourceFactories)
                {
                    UbiArrayList resolvers = (UbiArrayList)map.Lookup(resourceTag.ResourceName);

                    if (resolvers != null && resolvers.Count > 0)
                    {
                        // The container name is the factory's ResourceName plus "s", e.g. "image"
                        // gives "images".
                        XmlElement resTag  = doc.CreateElement(prefix, resourceTag.ResourceName + "s", prefix);

                        foreach (ValdazaResource res in resolvers)
                        {
                            XmlElement xelm = res.UpdateXml(world, doc);

                            // Resources that produce no element are skipped, but their container
                            // is still appended even if it ends up empty.
                            if (xelm != null)
                            {
                                resTag.AppendChild(xelm);
                            }
                        }

                        elm.AppendChild(resTag);
                    }
                }
            }

            // With a null ResourceList the document holds only the filled root element.
            return doc;
        }




        private XmlDocument _updateXmlForValdazaChainFile(ValdazaWorld world)
        {
            // A chain file must contain exactly one resource; zero or several resources throw.
            if (ResourceList == null || ResourceList.Count != 1)
            {
                throw new UbiException(EngineLocalizedStringsBase.ERR_INVALID_CHAIN_FILE);
            }

            ValdazaResource resource = (ValdazaResource)ResourceList[0];
            IsChainResource      = true;


            XmlDocument doc  = ValdazaWorld.InitValdazaDocument();
            XmlElement  elm  = resource.UpdateXml(world, doc);

            if (elm != null)
            {
                // The resource element itself becomes the document root. RemoveAll clears whatever
                // InitValdazaDocument added before the element is attached. When the resource returns
                // null, the returned document comes straight from InitValdazaDocument without any
                // resource element.
                world.FillRootElm(doc, elm, null, null, null);
                doc.RemoveAll();
                doc.AppendChild(elm);
            }

            return doc;
        }



        /// <summary>
        /// Appends ProjectPath to the destination, adding a separator when one is missing, e.g.
        /// "out" and "a/b.xml" give "out/a/b.xml" on a system whose separator is '/'. A null
        /// destination returns ProjectPath alone, and an empty string throws
        /// IndexOutOfRangeException when its last character is read.
        /// </summary>
        public string GetNewPath(string destinationDirectory)
        {
            string relativePath = ProjectPath;
            string newDir       = "";

            if (destinationDirectory != null)
            {
                newDir = destinationDirectory ;

                if (newDir[newDir.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                {
                    newDir = newDir + System.IO.Path.DirectorySeparatorChar;
                }
            }

            newDir = newDir + relativePath ;

            return newDir ;
        }



        /// <summary>
        /// Saves in place: a null directory makes the other overload write to LocalPath.
        /// </summary>
        public void SaveFileEntry(ValdazaWorld world, bool isBackup)
        {
            SaveFileEntry(world, null, isBackup);
        }


        public void SaveFileEntry(ValdazaWorld world, string newDirectory, bool isBackup)
        {
            // The XML is built before any directory is created or file written, so a throwing
            // resource or chain-count check leaves disk untouched.
            var newDoc = _updateXml(world);
            if (newDoc == null)
            {
                throw new UbiException(EngineLocalizedStringsBase.ERR_FILE_ENTRY_WITHOUT_ROOT);
            }

            // Only a real save marks IsFreshSave; nothing here resets it to false.
            if (isBackup == false)
                IsFreshSave = true;

            string localPath = null;

            if (newDirectory != null)
            {
                localPath = GetNewPath(newDirectory);
                // The target directory is created before writing; CreateDirectory succeeds when
                // the directory already exists.
                System.IO.Directory.CreateDirectory(FileManager.GetBasePathWithoutExtension(localPath));
            }
            else
            {
                localPath = LocalPath;
            }

            // Backups go next to the target, e.g. "x.xml" becomes "x.xml.bak".
            if (isBackup) localPath = localPath + ".bak" ;

            UbiFile.SaveXmlDocument(localPath, newDoc);
        }

        #endregion // save and remove file selected
        


        // ----------------------------------------------------------------
        #region resourceList *

        public void AddResource(object obj)
        {
            // A ValdazaResource gets its FileEntry back-reference set to this entry before it is
            // stored; other objects are stored without one.
            ValdazaResource resource = obj as ValdazaResource;
            if (resource != null)
            {
                resource.FileEntry = this;
            }

            if (ResourceList == null)
            {
                ResourceList = new UbiArrayList();
            }
            lock (ResourceList.SyncRoot)
            {
                // Removing before adding keeps each object in the list once, and moves a re-added
                // object to the end. Because the removal comes before the chain check, re-adding
                // the single chain resource does not throw.
                ResourceList.Remove(obj);
                      
                if (IsChainResource && ResourceList.Count > 0)
                {
                    throw new UbiException("chain res can only have 1 res");
                }

                ResourceList.Add(obj);
            }
        }



        /// <summary>
        /// Clears the list under its lock and then drops the reference; any other entry holding the
        /// same list through Clone or UpdateFrom sees it empty.
        /// </summary>
        public void CleanResourceList()
        {
            if (ResourceList != null)
            {
                lock (ResourceList.SyncRoot)
                {
                    ResourceList.Clear();
                }
            }
            ResourceList = null;
        }

        
        
        /// <summary>
        /// Null until AddResource creates it, and set back to null by CleanResourceList.
        /// </summary>
        public UbiArrayList ResourceList { get; private set; }
        #endregion // resource in the file



        // ----------------------------------------------------------------
        #region implemented Entry *

        public override string ProjectPath
        {
            get
            {
                if (_parentEntry != null)
                {
                    // The parent's project path is combined with this entry's relative _path;
                    // IsEmbeddedResource is passed so FileManager can combine it differently.
                    return FileManager.AppendLocalPath(_parentEntry.ProjectPath, _path, IsEmbeddedResource);
                }
                else 
                {
                    return _path;
                }
            }
        }



        protected override string UrlPath
        {
            get
            {
                // In debug mode the URL is the local file path itself.
                if (FileManager.IsDebugMode)
                {
                    return LocalPath;
                }
                else
                {
                    if (_parentEntry != null)
                    {
                        // The URL builds on the parent's CanonicalUrlPath rather than on its
                        // UrlPath.
                        return FileManager.AppendUrlPath(_parentEntry.CanonicalUrlPath, _path, IsEmbeddedResource);
                    }
                    else
                    {
                        return _path;
                    }
                }
            }
        }


        public override string LocalPath
        {
            get
            {
                if (_parentEntry != null)
                {
                    // Same combination as ProjectPath, but starting from the parent's local path.
                    return FileManager.AppendLocalPath(_parentEntry.LocalPath, _path, IsEmbeddedResource);
                }
                else 
                {
                    return _path;
                }
            }
        }

        #endregion // implemented Entry



        // ----------------------------------------------------------------
        #region chainedFile and associated object

        public void AddInclude(string filePath)
        {
            // Created on first use. Duplicate paths are kept, since Add is called without any
            // check.
            if (ChainedFile == null)
            {
                ChainedFile = new UbiArrayList();
            }

            ChainedFile.Add(filePath);
        }

        public UbiArrayList ChainedFile { get; private set; }

        #endregion



        // ----------------------------------------------------------------
        #region image info

        private ImageInfo _imageInfo;
        /// <summary>
        /// Recomputes whenever nothing is cached or a dimension is -1, so failed lookups are
        /// retried, and logged again, on every call. The ctx argument is not used.
        /// </summary>
        public ImageInfo GetImageInfo(RenderingContext ctx)
        {
            if (_imageInfo == null  ||  _imageInfo.Width == -1 || _imageInfo.Height == -1)
            {
                string path = LocalPath;

                // A path containing "cid:" gets -1 by -1 without touching the disk.
                if (path.IndexOf("cid:") >= 0)
                {
                    _imageInfo = new ImageInfo(-1, -1);
                    return _imageInfo;
                }

                if (File.Exists(path) == false)
                {
                    UbiLog.Warning("can't find image", "can't find image : " + path);
                    _imageInfo = new ImageInfo(-1, -1);
                    return _imageInfo;
                }

                try
                {
                    // The image is only opened to read its size and is disposed at once.
                    using (Image bitm = Core.FileImageHelper.ImageFromFile(path))
                    {
                        _imageInfo = new ImageInfo(bitm.Width, bitm.Height);
                    }
                }
                catch (Exception)
                {
                    UbiLog.Warning("Error reading image", "Error reading image : " + path);
                    _imageInfo = new ImageInfo(-1, -1);
                    return _imageInfo;
                }
            }

            return _imageInfo;
        }

        #endregion // image info





        // ----------------------------------------------------------------
        #region hash 

        private string _hash;
        public string Hash
        {
            get
            {
                // Computed once and kept until Invalidate or setting NeedsReload to true clears
                // it.
                if (_hash == null)
                {
                    string charContent = "";

                    // Embedded resources are read from the Valdaza.Kernel.Aspx assembly (ValdazaResourceWrapper's),
                    // with UrlPath as the manifest name. A missing stream hashes empty content
                    // instead of failing.
                    if (IsEmbeddedResource)
                    {
                        Stream manifestStr = Assembly.Load("Valdaza.Kernel.Aspx").GetManifestResourceStream(UrlPath);
                        if (manifestStr != null) charContent = new StreamReader(manifestStr).ReadToEnd();
                    }
                    else
                    {
                        charContent = UbiFile.LoadText(LocalPath);
                    }

                    // The hash is the hex-encoded MD5 of the text content, so an empty or missing
                    // embedded stream still yields a fixed value.
                    _hash = UbiMD5.HexEncode(charContent);
                }

                return _hash;
            }
        }
        #endregion // md5



        // ----------------------------------------------------------------
        // inherit from Entry
        public override bool IsNeedMapping
        {
            get;
            set;
        }

        public override bool IsEmbeddedResource
        {
            // Decides whether Hash reads a manifest stream or the local file, and is passed on
            // when paths are combined.
            get;
            set;
        }
    }
    #endregion // FileEntry
}

/*
 * Keeps an in-memory index of the content files found under registered root folders, and keeps it
 * current from file-system watcher events. It answers lookups by logical name, by local path or by
 * URL. Each root is registered under a key of the form "site" or "site#secondary". Scanning a root
 * builds two parallel trees: a resource tree per root, and a project tree under RootDir that all
 * roots share and that counts references per folder. Each file entry goes into a key cache, which
 * chains variants by name and site, and into a path index. Watcher events update these structures
 * under Lock, raise per-site script and data version counters, and set a pending refresh that the
 * Run loop passes to the callback once events have stopped.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tools.Cache;
using Valdaza.Kernel.Tools.Log;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.FileManager
{
    #region Class:FileManager

    /// <summary>
    /// Summary description for FileManager.
    /// </summary>
    public sealed class FileManager : UbiThread
    {
        /// <summary>
        /// Result of splitting an absolute local path or URL against the registered roots; every
        /// field stays null when no root matches, and callers test resKey to detect that.
        /// </summary>
        private class IsolationBaseDirResult
        {
            #region fields
            #region public
            /// <summary>
            /// Full register key of the matched root, including any "#" part, used to fetch the
            /// root from _baseDirectory.
            /// </summary>
            public string resKey;
            /// <summary>
            /// Local or URL path of the matched root, kept so that a later, longer prefix hit can
            /// be compared against it.
            /// </summary>
            public string resFilePath;
            /// <summary>
            /// Remainder of the input after the root, in its original case, with one leading
            /// backslash removed.
            /// </summary>
            public string resPath;
            /// <summary>
            /// Lower-cased form of resPath; directory removal searches both trees with this whole
            /// relative path.
            /// </summary>
            public string resPathLw;
            /// <summary>
            /// Folder part of resPath with backslash separators, or null when the file sits
            /// directly in the root.
            /// </summary>
            public string parentDir;
            public string parentDirLw;
            /// <summary>
            /// Last segment of resPath in its original case; AddEntryToCache and directory removal
            /// ignore a result where it is empty.
            /// </summary>
            public string FileName;
            public string FileNameLw;
            /// <summary>
            /// Part of the register key before the first '#'. For "_global#map#Img" this is
            /// "_global", and versionSecKey below is "map#Img"; for "main" the secondary key stays
            /// null.
            /// </summary>
            public string siteName;
            public string versionSecKey;
            /// <summary>
            /// Resource-tree folder named by parentDir, looked up with creation disabled, or the
            /// root itself when there is no folder part.
            /// </summary>
            public Entry parentEntry;
            #endregion
            #endregion
        }
        #region private
        /// <summary>
        /// Mapping file content, loaded once by DoMappings; it stays null when the master root has
        /// no masterMapping.xml, and then _findBestBaseDirectory always answers the main root
        /// outside design mode.
        /// </summary>
        private ValdazaMasterMapping _map;
        /// <summary>
        /// Lower-cased content-folder prefixes tested in order by _isoleComponent; the "themes\..."
        /// entries come before plain "themes", so the most specific prefix is the one stripped.
        /// </summary>
        private readonly string[] _search_dir;
        /// <summary>
        /// Key cache: a canonical key plus a site name lead to a chain of entries linked through
        /// NextNode, one entry per variant of the same logical file.
        /// </summary>
        private readonly SiteHash _fileEntryCache;
        /// <summary>
        /// Path index from the _pathKey form of a local file path to its entry; _initFileEntry
        /// fills it, and watcher events and "file:" lookups read it.
        /// </summary>
        private readonly UbiHashtable _filePathCache;
        /// <summary>
        /// Guards _baseDirectory, _baseDirectoryByPath and the work and upload roots; where the
        /// code holds both this and Lock, it takes Lock first.
        /// </summary>
        private readonly UbiLock _lockBaseDir;
        /// <summary>
        /// Register key ("site" or "site#secondary") to root entry.
        /// </summary>
        private readonly UbiHashtable _baseDirectory;
        /// <summary>
        /// Design-mode roots picked out by _registerDirectory from keys containing "#work" and
        /// "#upload".
        /// </summary>
        private RootDirEntry _workDir;
        private RootDirEntry _uploadDir;
        /// <summary>
        /// Lower-cased local path and lower-cased URL of each root, both pointing to the same root
        /// entry; _isoleBaseDir probes it with every folder prefix of a path.
        /// </summary>
        private readonly UbiHashtable _baseDirectoryByPath;
        /// <summary>
        /// Every watcher created by _addFileNotification, so that CleanAll can stop them; guarded
        /// by locking the list itself.
        /// </summary>
        private readonly UbiArrayList _watchers;
        private FileManagerCb _fileManagerCb;
        /// <summary>
        /// Pending-refresh flag: set by every handled watcher event, cleared by Run, CancelRefresh
        /// and CleanAll.
        /// </summary>
        private bool _refreshFlags;
        /// <summary>
        /// Site name to FmState counters, locked on its own SyncRoot rather than on Lock.
        /// </summary>
        private readonly UbiHashtable _fileManagerState;
        private readonly UbiHashtable _extensionList = new UbiHashtable();
        /// <summary>
        /// Tick stamp of the latest watcher event; it starts at the lowest value so that Run treats
        /// the quiet margin as already passed.
        /// </summary>
        private long _lastNotify = -UbiInteger.MaxLongValue;
        private readonly ValdazaLoaderMonitor _monitor;
        /// <summary>
        /// Tells the next refresh callback whether a script file changed; set by AddPath and
        /// ".valdaza" events, cleared by Run after it calls the callback.
        /// </summary>
        private bool _hasScriptChanged;
        #endregion
        #region public
        #region static public fields
        /// <summary>
        /// WINDOWS backslash separator
        /// </summary>
        public static char BSc = '\\';
        /// <summary>
        /// UNIX slash separator
        /// </summary>
        public static char FSc = '/';
        /// <summary>
        /// directory updir symbol
        /// </summary>
        public static String PREVDIR = "..";
        /// <summary>
        /// Extension separator
        /// </summary>
        public static char EXTSEP = '.';
        /// <summary>
        /// Default upload dir in design mode
        /// </summary>
        public static String DIR_DEFAULT_UPLOAD = @"c:\work\client\upload\";
    

        #region __ValdazaNamespace__


        /// <summary>subdirectories names</summary>
        public static String DIR_IMAGES = "Images";
        /// <summary>subdirectories names</summary>
        public static String DIR_THEMES = "Themes";
        /// <summary>subdirectories names</summary>
        public static String DIR_THEMES_LW = "themes";
        /// <summary>subdirectories names</summary>
        public static String DIR_RESOURCES = "Resources";
        /// <summary>subdirectories names</summary>
        public static String DIR_SCRIPTS = "Scripts";
        /// <summary>subdirectories names</summary>
        public static String DIR_HTML = "Html";
        /// <summary>subdirectories names</summary>
        public static String DIR_UPLOAD = "Upload";
        /// <summary>subdirectories names</summary>
        public static String DIR_WORK = "Work";
        /// <summary>subdirectories names</summary>
        public static String DIR_DATA = "Data";
        /// <summary>subdirectories names</summary>
        public static String DIR_CONF = "Conf";
        /// <summary>subdirectories names</summary>
        public static String DIR_TEXT = "Text";

        /// <summary>subdirectories names</summary>
        public static String DIR_MASTER = "Master";
        /// <summary>subdirectories names</summary>
        public static String DIR_VALDAZA = "_valdaza";
        /// <summary>subdirectories names</summary>
        public static String DIR_DYNCSS = "_dynCss";
        /// <summary>subdirectories names</summary>
        public static String DIR_DYNCSS_LW = "_dyncss";
        /// <summary>subdirectories names</summary>
        public static String DIR_DYNIMAGES = "_dynImages";
        /// <summary>subdirectories names</summary>
        public static String DIR_DYNIMAGES_LW = "_dynimages";
        /// <summary>subdirectories names</summary>
        public static String DIR_TEMPORARYFILES = "_temporaryFiles";
        /// <summary>subdirectories names</summary>
        public static String DIR_DEFAULT = "default";
        /// <summary>subdirectories names</summary>
        public static String DIR_CVS = "CVS";
        /// <summary>subdirectories names</summary>
        public static String DIR_CVS_LW = "cvs";
        /// <summary>subdirectories names subversion 1.3</summary>
        public static String DIR_SVN1 = ".svn";
        /// <summary>subdirectories names subversion 1.4</summary>
        public static String DIR_SVN2 = "_svn";

        /// <summary>
        /// filtered extensions
        /// </summary>
        public static String EXT_ASP = ".asp";
      /// <summary>
     /// filtered extensions
     /// </summary>
        public static String EXT_ASPX = ".aspx";
        /// <summary>filtered extensions</summary>
        public static String EXT_BAK = ".bak";
        /// <summary>filtered extensions</summary>
        public static String EXT_SHTML = ".shtml";

        /// <summary>the main content directory</summary>
        public static String MAIN_DIR = "main";
        /// <summary>the belt content directory</summary>
        public static String MASTER_DIR = "_global";

        /// <summary>the max component  after the "_valdaza" directory</summary>
        public static int MAX_COMPONENT = 2;


        /// <summary>
        /// root directory of VALDAZA
        /// </summary>
        public static string ValdazaDirectory(string masterKey)
        {
            // The master content folder name is "_valdaza_" followed by the master key.
            return DIR_VALDAZA + "_" + masterKey;
        }
        #endregion
        #endregion
        /// <summary>
        /// global deskmode override
        /// </summary>
        public static bool IsDebugMode { get; set; }

        /// <summary>
        /// Construct a FileNotifier
        /// </summary>
        public FileManager(string masterKey, string localBase, string urlBase, string projectBase) :
            this(masterKey, localBase, urlBase, projectBase, true)
        {
        }


        /// <summary>
        /// Construct a FileNotifier
        /// </summary>
        public FileManager(string masterKey, string localBase, string urlBase, string projectBase, bool addPrefix)
            : this(masterKey, localBase, urlBase, projectBase, addPrefix, true)
        {
        }


        /// <summary>
        /// Construct a FileNotifier
        /// </summary>
        public FileManager(string masterKey, string localBase, string urlBase, string projectBase, bool addPrefix,
                           bool mayAddPath) : base("VALDAZA File Manager")
        {
            // One lock object is handed to the key cache, the path index and every RootDirEntry,
            // so that tree and index changes share a single monitor.
            Lock = new UbiLock();
            _fileEntryCache = new SiteHash(Lock);
            _filePathCache = new UbiHashtable(Lock);
            // Root tables get a separate lock, so that path splitting can read them without
            // holding Lock.
            _lockBaseDir = new UbiLock();
            _baseDirectory = new UbiHashtable(_lockBaseDir);
            _baseDirectoryByPath = new UbiHashtable(_lockBaseDir);
            _watchers = new UbiArrayList();
            // The extender may be absent; _addPath checks for null before it registers folders
            // with it.
            _monitor =
                (ValdazaLoaderMonitor) ValdazaServer.Server.GetEngineExtender("LoaderMonitor");
            // The ten content folders; a file's project path is matched against these to drop its
            // folder and, for themes, its theme and colour folders.
            _search_dir = new string[10];
            _search_dir[0] = DIR_THEMES + BSc + DIR_SCRIPTS;
            _search_dir[1] = DIR_THEMES + BSc + DIR_IMAGES;
            _search_dir[2] = DIR_THEMES + BSc + DIR_RESOURCES;
            _search_dir[3] = DIR_THEMES + BSc + DIR_HTML;
            _search_dir[4] = DIR_THEMES + BSc + DIR_TEXT;
            _search_dir[5] = DIR_THEMES;
            _search_dir[6] = DIR_IMAGES;
            _search_dir[7] = DIR_RESOURCES;
            _search_dir[8] = DIR_SCRIPTS;
            _search_dir[9] = DIR_HTML;

            // Lowered once here because _isoleComponent compares them with lower-cased paths.
            for (int i = 0; i < _search_dir.Length; i++)
            {
                _search_dir[i] = _search_dir[i].ToLower();
            }
            urlBase = FormatURI(urlBase);
            if (urlBase.Length > 0 && urlBase[0] != FSc && !urlBase.StartsWith("file:"))
            {
                urlBase = "/" + urlBase;
            }
            if (urlBase.Length == 0)
            {
                urlBase = "/";
            }
            // Both dotted and dotless forms are listed; GetExtension returns the text after the
            // dot, so lookups go through the dotless keys.
            _extensionList[".jpeg"] = "@IMG@";
            _extensionList[".jpg"] = "@IMG@";
            _extensionList[".gif"] = "@IMG@";
            _extensionList[".png"] = "@IMG@";
            _extensionList[".tif"] = "@IMG@";
            _extensionList[".wbmp"] = "@IMG@";
            _extensionList[".bmp"] = "@IMG@";
            _extensionList["jpg"] = "@IMG@";
            _extensionList["jpeg"] = "@IMG@";
            _extensionList["gif"] = "@IMG@";
            _extensionList["png"] = "@IMG@";
            _extensionList["tif"] = "@IMG@";
            _extensionList["wbmp"] = "@IMG@";
            _extensionList["bmp"] = "@IMG@";
            // Read-only from here on, so concurrent lookups only read the table.
            _extensionList.SetReadOnly();
            // Root of the shared project tree with empty local and URL paths; the project paths of
            // all sites and mappings hang below it.
            RootDir = new RootDirEntry(Lock, "", "");
            string valdazaKey = ValdazaDirectory(masterKey);
            // Progress line naming the master folder path (local base plus
            // "_valdaza_<masterKey>").
            ValdazaServer.DisplayValdazaStateLn("register path(1):" + localBase + BSc + valdazaKey);

            // The main root maps the local base directly. The master root is the local base plus
            // the "_valdaza_<masterKey>" folder, unless addPrefix is false, in which case both names
            // share the same root object.
            RootDirEntry rd = new RootDirEntry(Lock, localBase, urlBase);
            RootDirEntry rdp = null;
            if (addPrefix)
            {
                // With localBase "c:\web" and masterKey "k", lpath is "c:\web\_valdaza_k".
                string lpath = AppendLocalPath(localBase, valdazaKey, false);
                string upath = AppendUrlPath(urlBase, valdazaKey, false);
                rdp = new RootDirEntry(Lock, lpath, upath);
            }
            else
            {
                rdp = rd;
            }


            // Main must be registered first: DoMappings reads its local path through
            // GetRegisterPath. Registering it first also gives main the watcher, and the master
            // root, which lies inside or equals the main folder, is then taken as already watched.
            _registerDirectory(MAIN_DIR, null, rd, false);
            _registerDirectory(MASTER_DIR, null, rdp, false);

            // Mappings are processed even when mayAddPath is false, so mapped folders are scanned
            // and watched either way.
            DoMappings(rdp);
            if (mayAddPath)
            {
                // Scans the master root into RootDir, so master files appear at project paths
                // relative to the master folder.
                _addPath(MASTER_DIR, null, rdp.LocalPath, RootDir, rdp, null);
            }

            // The version table is created only here; nothing earlier in the constructor reads or
            // raises versions.
            _fileManagerState = new UbiHashtable();
            _fileManagerState[MASTER_DIR] = new FmState();
            // Set so that the first refresh reports a script change.
            _hasScriptChanged = true;
            if (mayAddPath)
            {
                // The thread is started only when mayAddPath is true.
                Start();
            }
        }

        /// <summary>
        /// Do the mappings
        /// </summary>
        public void DoMappings(DirEntry globalRootDir)
        {
            // Uses the root's canonical URL for the mapping URLs.
            DoMappings(globalRootDir, null);
        }


        /// <summary>
        /// Do the mappings
        /// </summary>
        public void DoMappings(DirEntry globalRootDir, string urlPath)
        {
            // Loaded only once; a later call with another root reuses the first mapping.
            if (_map == null)
            {
                _map = GetValdazaMasterMapping(globalRootDir.LocalPath);
            }
            // Without a mapping file there is nothing to sync or map.
            if (_map == null)
            {
                return;
            }

            // Sync Dir from VCS
            string refLocalPath = GetRegisterPath(MAIN_DIR).LocalPath;
            // Relies on MAIN_DIR being registered already; a missing main root makes this line
            // fail.
            SyncDir(refLocalPath, globalRootDir.LocalPath, _map);

            // map from VCS
            if (urlPath == null)
            {
                urlPath = globalRootDir.CanonicalUrlPath;
            }
            // Mapped folders are hung under RootDir and get their URLs from the master root.
            AddMappedPath(this, refLocalPath, RootDir, globalRootDir, _map);
        }


        /// <summary>
        /// Get the valdazaMasterMapping from laocl path
        /// </summary>
        public static ValdazaMasterMapping GetValdazaMasterMapping(string masterPath)
        {
            // The mapping file must sit directly in the given folder; a missing file yields null
            // rather than an error.
            string fileName = masterPath + BSc + "masterMapping.xml";
            if (!File.Exists(fileName))
            {
                return null;
            }
            // Both factories are registered so that the XML can create the master mapping and its
            // directory mappings.
            var domain = new UbiBaseWorld("ValdazaMasterMapping", "1");
            domain.AddClass(ValdazaMasterMapping.FACTORY);
            domain.AddClass(ValdazaDirectoryMapping.FACTORY);
            XmlDocument doc = UbiFile.LoadXmlDocument(fileName);
            return (ValdazaMasterMapping) ValdazaMasterMapping.FACTORY.CreateFromXmlDocument(domain, doc);
        }

        /// <summary>
        /// Do the mappings
        /// </summary>
        static void AddMappedPath(FileManager fm,
                                  string localRefPath, DirEntry projectDir,
                                  DirEntry realRootDir,
                                  ValdazaMasterMapping maps)
        {
            // Each mapping turns into a root of its own: its local folder is resolved, its project
            // node is found under projectDir, and it is scanned, registered and watched.
            UbiCollection c = maps.ValdazaDirectoryMappings;
            string rootPath = FileManager.GetRootPath(localRefPath, maps.RefPath);
            for (int i = 0; i < c.Count; i++)
            {
                var m = (ValdazaDirectoryMapping) c[i];
                string mapping = m.MappingPath;
                string localPath = m.LocalPath;
                // Both "$work" and "$root" are replaced by the same root path from GetRootPath.
                localPath = _resolve(localPath, rootPath);
                string projectPath = mapping.Replace(FSc, BSc);
                // Example: master URL "/_valdaza_k" and mapping "img/ext" give
                // "/_valdaza_k/img/ext".
                string urlPath = AppendPath(realRootDir.CanonicalUrlPath, mapping, FSc);
                if (ValdazaServer.IsDesignModeS)
                {
                    // In design mode the mapped folder is addressed by a file URL built from its
                    // local path.
                    urlPath = "file:///" + localPath.Replace(BSc, FSc);
                }
                // Project node at the mapping path, so mapped files show in the project tree as if
                // they lived in that folder.
                DirEntry rd = projectDir.GetDirEntry(projectPath);
                var valdazaDirMap = new RootDirEntry(fm.Lock, localPath, urlPath);
                ValdazaMappingMode mode = m.MappingMode;
                // Mappings flagged IgnoreScan are neither scanned nor registered, and get no
                // watcher.
                if (!m.IgnoreScan && fm != null)
                {
                    if (m.MappingMode == ValdazaMappingMode.EmbeddedResource)
                    {
                        // For embedded resources, both root paths become the resource-name prefix,
                        // while the files are still scanned from localPath.
                        valdazaDirMap = new RootDirEntry(fm.Lock, "Valdaza.Kernel.Aspx." + mapping, "Valdaza.Kernel.Aspx." + mapping);
                    }
                    fm._addPath(MASTER_DIR, null, localPath, rd, valdazaDirMap, m);
                    // Register key "_global#map#<Name>"; _isoleBaseDir splits it at the first '#'
                    // into site "_global" and secondary key "map#<Name>", which _getProjectRootDir
                    // matches back to this mapping.
                    string siteName = MASTER_DIR + "#map#" + m.Name;
                    fm._registerDirectory(siteName, null, valdazaDirMap, false);
                }
            }
        }


        /// <summary>
        /// Sync Dir
        /// </summary>
        public static void SyncDir(string localRefPath, string localRootPath, ValdazaMasterMapping maps)
        {
            SyncDir(localRefPath, localRootPath, maps, false, null);
        }

        /// <summary>
        /// Sync Dir
        /// </summary>
        public static void SyncDir(string localRefPath, string localRootPath,
                                   ValdazaMasterMapping maps, bool forceSync, UbiProgressMonitor monitor)
        {
            // Resolves each mapping's local path the same way AddMappedPath does; GetRootPath can
            // throw here, before any mapped folder is scanned.
            UbiCollection c = maps.ValdazaDirectoryMappings;
            string rootPath = FileManager.GetRootPath(localRefPath, maps.RefPath);
            for (int i = 0; i < c.Count; i++)
            {
                var m = (ValdazaDirectoryMapping) c[i];
                string mapping = m.MappingPath;
                string localPath = m.LocalPath;
                localPath = _resolve(localPath, rootPath);
                string projectPath = mapping.Replace(FSc, BSc);
                ValdazaMappingMode mode = m.MappingMode;
                AppendPath(localRootPath, projectPath, BSc);
            }
        }

        static string _resolve(string path, string root)
        {
            // Example: "$root\shared\img" with root "c:\src" gives "c:\src\shared\img"; a path
            // without either placeholder comes back unchanged.
            if (path.Contains("$work"))
            {
                path = UbiString.Replace(path, "$work", root);
            }
            if (path.Contains("$root"))
            {
                path = UbiString.Replace(path, "$root", root);
            }
            return path;
        }

        /// <summary>
        /// Get canonical root path
        /// </summary>
        public static string GetRootPath(string realLocalPath, string refLocalPath)
        {
            // A reference path without '$' is used as the root path directly.
            if (!refLocalPath.Contains("$"))
            {
                return refLocalPath;
            }
            // Drops the first six characters. Example: ref "$root\proj" leaves "proj"; in real
            // path "c:\src\proj" it is found at index 7, and the result is "c:\src".
            refLocalPath = UbiString.SubString(refLocalPath, 6);
            int pos = realLocalPath.IndexOf(refLocalPath, StringComparison.Ordinal);
            // A match at index 0, or no match, raises an exception, so a mapping whose reference
            // lies outside the real path stops the mapping setup.
            if (pos <= 0)
            {
                throw new UbiException("Warning : Ref path in master mapping is outside realLocalPath : " + realLocalPath +
                                       " " + refLocalPath);
            }
            // Returns the text before the character that precedes the match, dropping that
            // separator.
            return UbiString.SubString(realLocalPath, 0, pos - 1);
        }


        /// <summary>
        /// Add Path
        /// </summary>
        public void AddPath(string siteName, string versionSecKey, string localPath,
                            string projectPath, string urlPath)
        {
            // The queue counter rises before waiting for Lock and falls once Lock is held, so it
            // counts waiting threads; every locked entry point here repeats this pattern.
            UbiValdazaPerfMonitor.IncrementResLockQueue();
            UbiValdazaPerfMonitor.IncrementResLockTotalCount();
            lock (Lock)
            {
                UbiValdazaPerfMonitor.DecrementResLockQueue();

                ValdazaServer.DisplayValdazaStateLn("register path(2):" + localPath);
                // Same URL normalisation as the constructor: file URLs for drive paths, a leading
                // '/' otherwise, "/" for empty.
                urlPath = FormatURI(urlPath);
                if (urlPath.Length > 0 && urlPath[0] != FSc && !urlPath.StartsWith("file:"))
                {
                    urlPath = "/" + urlPath;
                }
                if (urlPath.Length == 0)
                {
                    urlPath = "/";
                }
                var rd = new RootDirEntry(Lock, localPath, urlPath);
                // Files are scanned into RootDir before the root is registered; each entry gets
                // its site and secondary key directly from the arguments.
                _addPath(siteName, versionSecKey, localPath, RootDir, rd, null);
                _registerDirectory(siteName, versionSecKey, rd, false);
                // Both counters of the site rise by one, and the next refresh reports a script
                // change.
                IncScriptVersion(siteName);
                IncDataSourceVersion(siteName);
                _hasScriptChanged = true;
            }
        }


        /// <summary>
        /// Add a non valdaza project dir
        /// </summary>
        public void RegisterExternalDirectory(string siteName, string versionSecKey, string localPath,
                                              string projectPath, string urlPath)
        {
            UbiValdazaPerfMonitor.IncrementResLockQueue();
            UbiValdazaPerfMonitor.IncrementResLockTotalCount();
            lock (Lock)
            {
                UbiValdazaPerfMonitor.DecrementResLockQueue();
                // Only registers the root: no scan, no URL normalisation, no version change.
                // Registration still adds a watcher unless the folder lies inside a registered
                // root, so later events under it go through AddEntryToCache.
                var rd = new RootDirEntry(Lock, localPath, urlPath);
                _registerDirectory(siteName, versionSecKey, rd, false);
            }
        }

        /// <summary>
        /// return the Fm State of a site
        /// </summary>
        private FmState _getFmState(string siteName)
        {
            // Creates the state lazily, so an unknown site reads version 0 and is added to the
            // table; the callers' nested lock on the same SyncRoot is allowed because C# locks are
            // re-entrant per thread.
            lock (_fileManagerState.SyncRoot)
            {
                var fmState = (FmState) _fileManagerState[siteName];
                if (fmState == null)
                {
                    fmState = new FmState();
                    _fileManagerState[siteName] = fmState;
                }
                return fmState;
            }
        }


        /// <summary>
        /// get the fileManager engine version
        /// </summary>
        public int GetScriptVersion(string siteName)
        {
            lock (_fileManagerState.SyncRoot)
            {
                return _getFmState(siteName).ScriptVersion;
            }
        }

        /// <summary>
        /// get the fileManager engine version
        /// </summary>
        public int GetDataSourceVersion(string siteName)
        {
            lock (_fileManagerState.SyncRoot)
            {
                return _getFmState(siteName).DataSourceVersion;
            }
        }


        /// <summary>
        /// Increment state
        /// </summary>
        public void IncScriptVersion(string siteName)
        {
            lock (_fileManagerState.SyncRoot)
            {
                _getFmState(siteName).IncScriptVersion();
            }
        }

        /// <summary>
        /// Increment state
        /// </summary>
        public void IncDataSourceVersion(string siteName)
        {
            lock (_fileManagerState.SyncRoot)
            {
                _getFmState(siteName).IncDataSourceVersion();
            }
        }


        /// <summary>
        /// Get the fileMapImpl corresponding to a file name
        /// </summary>
        public FileEntry GetFileEntry(RenderingContext ctx, string searchName)
        {
            // Site of the rendering context, else "_global"; a session in the context overrides
            // this again in _getFileEntries.
            string siteName = MASTER_DIR;
            if (ctx != null && ctx.Site != null)
            {
                siteName = ctx.Site.SiteName;
            }
            // Throws when nothing matches and selects the session's variant.
            return _getFileEntries(ctx, searchName, siteName, true, true);
        }


        /// <summary>
        /// Get the fileMapImpl corresponding to a file name
        /// </summary>
        public FileEntry TryGetFileEntry(RenderingContext ctx, string searchName)
        {
            string siteName = MASTER_DIR;
            if (ctx != null && ctx.Site != null)
            {
                siteName = ctx.Site.SiteName;
            }
            // Same lookup as GetFileEntry, but a miss returns null instead of throwing.
            return _getFileEntries(ctx, searchName, siteName, false, true);
        }

        /// <summary>
        /// Get the fileEntry without taking care of customizations.
        /// </summary>
        public FileEntry GetFileEntries(string searchName, string siteName)
        {
            // Without a context there is no session memo and no variant choice, so the head of the
            // key chain is returned.
            return _getFileEntries(null, searchName, siteName, true, false);
        }

        /// <summary>
        /// Get the fileMapImpl corresponding to a file name
        /// </summary>
        public FileEntry TryGetFileEntries(string searchName, string siteName)
        {
            return _getFileEntries(null, searchName, siteName, false, false);
        }

        /// <summary>
        /// Get the fileEntry
        /// </summary>
        FileEntry _getFileEntries(RenderingContext ctx, string searchName, string siteName, bool maySendError,
                                  bool selectBest)
        {
            // A null or empty site falls back to "_global".
            if (String.IsNullOrEmpty(siteName))
            {
                siteName = MASTER_DIR;
            }
            if (ctx != null && ctx.Session != null)
            {
                // A session's site wins even over an explicit site name.
                siteName = ctx.Session.Site.SiteName;
            }
            FileEntry fp = _getFileEntriesI(ctx, searchName, siteName);
            FileEntry result = fp;
            if (fp == null)
            {
                // An empty name or the literal "null" returns null even when errors are requested.
                if (maySendError && !String.IsNullOrEmpty(searchName) && !searchName.Equals("null"))
                {
                    throw new UbiException(EngineLocalizedStringsBase.ERR_CANT_FIND_FILEENTRY + " : " + searchName);
                }
                return null;
            }
            if (selectBest && ctx != null && ctx.Session != null)
            {
                // Picks the variant of the chain that fits the session; the head returned by the
                // key lookup is only the starting point.
                result = (FileEntry) ValdazaSession.GetCurrentVariant(ctx.Session, fp);
            }
            return result;
        }


        /// <summary>
        /// Get the fileEntry registered for a local file path.
        /// </summary>
        /// <summary>
        /// The key of a local path in the path index: lower-cased, with one separator whichever the
        /// path was written with (the entries' local paths and the file system's full names).
        /// </summary>
        private static string _pathKey(string path)
        {
            // Example: "C:/Web/A.GIF" gives "c:\web\a.gif", so event paths and scanned paths meet
            // on one key.
            return path.Replace(FSc, BSc).ToLower();
        }

        public FileEntry GetFileEntryFromPath(string filePath)
        {
            UbiValdazaPerfMonitor.IncrementResLockQueue();
            UbiValdazaPerfMonitor.IncrementResLockTotalCount();
            lock (Lock)
            {
                UbiValdazaPerfMonitor.DecrementResLockQueue();
                // Null when the path was never scanned or added, for example for folders.
                return (FileEntry) _filePathCache[_pathKey(filePath)];
            }
        }

        /// <summary>
        /// add an entry to the cache
        /// </summary>
        public Entry AddEntryToCache(FileSystemInfo entry, bool isDir)
        {
            // Uses the full name so that the path can be split against the registered roots.
            string filePath = entry.FullName;
            return AddEntryToCache(filePath, isDir);
        }

        /// <summary>
        /// add an entry to the cache
        /// </summary>
        public Entry AddEntryToCache(string filePath, bool isDir)
        {
            UbiValdazaPerfMonitor.IncrementResLockQueue();
            UbiValdazaPerfMonitor.IncrementResLockTotalCount();
            // Split before taking Lock; _isoleBaseDir takes _lockBaseDir by itself.
            IsolationBaseDirResult iResult = _isoleBaseDir(filePath, false);
            lock (Lock)
            {
                UbiValdazaPerfMonitor.DecrementResLockQueue();
                // A path outside every registered root, or one that names a root itself, adds
                // nothing and returns null.
                if (iResult.resKey != null && !String.IsNullOrEmpty(iResult.FileName))
                {
                    DirEntry resDir;
                    lock (_lockBaseDir)
                    {
                        resDir = (RootDirEntry) _baseDirectory[iResult.resKey];
                    }
                    // For a "_global#map#<Name>" root this is the mapping's project node;
                    // otherwise it is RootDir.
                    DirEntry projectDir = _getProjectRootDir(iResult.siteName, iResult.versionSecKey);
                    if (iResult.parentDir != null)
                    {
                        // Both trees descend by the same relative folder, so a file keeps the same
                        // relative place in its root and in the project.
                        resDir = resDir.GetDirEntry(iResult.parentDir);
                        projectDir = projectDir.GetDirEntry(iResult.parentDir);
                    }
                    if (isDir)
                    {
                        DirEntry bestResDir = null;
                        if (resDir != null)
                        {
                            // A folder is added to both trees. The project copy's reference count
                            // rises once for each root that adds it, so that removal can tell when
                            // the last root lets go.
                            bestResDir = resDir.AddSubDir(iResult.FileName, iResult.resPath);
                        }
                        if (projectDir != null)
                        {
                            projectDir.AddSubDir(iResult.FileName, iResult.resPath).IncRefCount();
                        }
                        // Returns the resource-side folder, or null when the resource tree had no
                        // folder to add to.
                        return bestResDir;
                    }
                    else
                    {
                        // Files take the same route as a scan, so they land in the key cache, both
                        // trees and the path index.
                        return _initFileEntry(iResult.siteName, iResult.versionSecKey, iResult.FileName, filePath, resDir,
                                              projectDir, null);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Project-tree node that a registered root is mapped onto.
        /// </summary>
        private DirEntry _getProjectRootDir(string siteName, string versionSecKey)
        {
            // Only "_global" entries with a secondary key are redirected. Example: key "map#Img"
            // with a mapping named "Img" at "img/ext" resolves to RootDir's "img\ext" node.
            if (_map != null && MASTER_DIR.Equals(siteName) && versionSecKey != null)
            {
                UbiCollection c = _map.ValdazaDirectoryMappings;
                for (int i = 0; i < c.Count; i++)
                {
                    var m = (ValdazaDirectoryMapping) c[i];
                    if (("map#" + m.Name).Equals(versionSecKey))
                    {
                        return RootDir.GetDirEntry(m.MappingPath.Replace(FSc, BSc));
                    }
                }
            }
            // Every other root shares the project tree's top.
            return RootDir;
        }

        /// <summary>
        /// Remove an entry form its containers
        /// </summary>
        public void RemoveEntryFromCache(FileSystemInfo entry, FileEntry fileEntry, bool isDir)
        {
            UbiValdazaPerfMonitor.IncrementResLockQueue();
            UbiValdazaPerfMonitor.IncrementResLockTotalCount();
            lock (Lock)
            {
                UbiValdazaPerfMonitor.DecrementResLockQueue();
                if (isDir)
                {
                    // A deleted folder is split from its event path; no index entry exists for
                    // folders.
                    string filePath = entry.FullName;
                    IsolationBaseDirResult iResult = _isoleBaseDir(filePath, false);
                    if (iResult.resKey == null || String.IsNullOrEmpty(iResult.FileName))
                    {
                        return; // not managed directory.
                    }
                    DirEntry resDir;
                    lock (_lockBaseDir)
                    {
                        // A root removed by CleanAll leaves nothing to update.
                        if (!_baseDirectory.ContainsKey(iResult.resKey))
                        {
                            return;
                        }
                        resDir = (RootDirEntry) _baseDirectory[iResult.resKey];
                    }
                    // Folder removal searches the project tree from RootDir, not from a mapping's
                    // project node.
                    DirEntry projectDir = RootDir;
                    DirEntry resDirPrnt = null;
                    DirEntry projectDirPrnt = null;
                    if (iResult.resPathLw != null)
                    {
                        // Both trees are searched with the whole lower-cased relative path, such
                        // as "scripts\old".
                        resDir = resDir.SearchDir(iResult.resPathLw);
                        projectDir = projectDir.SearchDir(iResult.resPathLw);
                        if (resDir != null)
                        {
                            resDirPrnt = resDir.ParentDir;
                        }
                        if (projectDir != null)
                        {
                            projectDirPrnt = projectDir.ParentDir;
                        }
                    }
                    // A folder missing from either tree, or one without a parent, leaves both
                    // trees unchanged.
                    if (resDir == null && projectDir == null)
                    {
                        return; // nothing to do
                    }
                    if (resDir == null)
                    {
                        return; // inconsistence
                    }
                    if (projectDir == null)
                    {
                        return; // inconsistence
                    }
                    if (projectDirPrnt == null || resDirPrnt == null)
                    {
                        return; // not initialised
                    }
                    // Only an empty resource folder is removed.
                    if (resDir.NbEntry != 0)
                    {
                        return;
                    }
                    resDirPrnt.RemoveEntry(resDir);
                    // The project folder loses one reference and is removed only when it is empty
                    // and no other root still holds it.
                    projectDir.DecRefCount();
                    if (projectDir.NbEntry == 0 && projectDir.RefCount == 0)
                    {
                        projectDirPrnt.RemoveEntry(projectDir);
                    }
                }
                if (!isDir)
                {
                    // A file that was never indexed has nothing to remove.
                    if (fileEntry == null)
                    {
                        return;
                    }
                    string filePath = entry.FullName;
                    IsolationBaseDirResult iResult = _isoleBaseDir(filePath, false);
                    DirEntry resDir = null;

                    if (!String.IsNullOrEmpty(iResult.resKey))
                    {
                        lock (_lockBaseDir)
                        {
                            if (_baseDirectory.ContainsKey(iResult.resKey))
                            {
                                resDir = (RootDirEntry) _baseDirectory[iResult.resKey];
                            }
                        }
                    }
                    DirEntry projectDir = RootDir;
                    // The index key comes from the entry's own local path, not from the event
                    // path.
                    _filePathCache.Remove(_pathKey(fileEntry.LocalPath));
                    string projectPath = fileEntry.ProjectPath;
                    // The key is recomputed from the project path in the same way _initFileEntry
                    // built it, so that removal hits the same chain.
                    IsolationResult iRes = _isoleComponent(projectPath);
                    _fileEntryCache.RemoveObject(iRes.l1Key, fileEntry.SiteName, fileEntry);
                    bool isNotVariation = true;
                    // Walks what is left of the chain; a remaining entry with the same project
                    // path means another root still supplies that file.
                    for (FileEntry varFE = (FileEntry) _fileEntryCache.GetObject(iRes.l1Key, fileEntry.SiteName);
                         varFE != null && isNotVariation; varFE = (FileEntry) varFE.NextNode)
                    {
                        if (varFE.ProjectPath.Equals(projectPath))
                        {
                            isNotVariation = false;
                        }
                    }
                    if (iResult.parentDirLw != null)
                    {
                        if (resDir != null)
                        {
                            resDir = resDir.SearchDir(iResult.parentDirLw);
                        }
                        projectDir = projectDir.SearchDir(iResult.parentDirLw);
                    }
                    if (resDir != null)
                    {
                        // The resource tree always loses the entry.
                        resDir.RemoveEntry(fileEntry);
                    }
                    // The project tree keeps the file while another root still supplies it.
                    if (isNotVariation && projectDir != null)
                    {
                        projectDir.RemoveEntry(fileEntry);
                    }
                }
            }
        }




        /// <summary>
        /// Clean all content
        /// </summary>
        public void CleanAll()
        {
            UbiValdazaPerfMonitor.IncrementResLockQueue();
            UbiValdazaPerfMonitor.IncrementResLockTotalCount();
            lock (Lock)
            {
                UbiValdazaPerfMonitor.DecrementResLockQueue();
                // Empties both indexes and the root table, so every lookup fails until paths are
                // added again.
                _fileEntryCache.Clear();
                _filePathCache.Clear();
                lock (_lockBaseDir)
                {
                    _baseDirectory.Clear();
                }
                RootDir = null;
                // The project tree restarts as a plain DirEntry with no paths.
                RootDir = new DirEntry(Lock);
                _lastNotify = -UbiInteger.MaxLongValue;
                _refreshFlags = false;
                lock (_fileManagerState.SyncRoot)
                {
                    // Every site's versions restart from 0 on the next read.
                    _fileManagerState.Clear();
                }
                lock (_watchers)
                {
                    IEnumerator en = _watchers.GetEnumerator();
                    while (en.MoveNext())
                    {
                        var watcher = (FileSystemWatcher) en.Current;
                        // Watchers stop raising events before they are dropped, so no late event
                        // reaches the emptied structures.
                        watcher.EnableRaisingEvents = false;
                    }
                    _watchers.Clear();
                }
            }
        }

        /// <summary>
        /// Get the best FileEntry matching the path (support session & variations)
        /// </summary>
        FileEntry _getFileEntriesI(RenderingContext ctx, string searchName, string siteName)
        {
            if (searchName == null)
            {
                return null;
            }
            // Lookups ignore case; all cache keys are lower-case.
            searchName = searchName.ToLower();
            // Session memos, file paths and URLs are resolved before the key lookup.
            FileEntry fe = _handleSpecialCase(ctx, searchName, siteName);
            if (fe != null)
            {
                return fe;
            }

            string basePath = GetBasePath(searchName);
            string extension = GetExtension(searchName);
            // A name without an extension is looked up as an image: "logo" gives key "logo#@IMG@".
            if (extension.Length == 0)
            {
                extension = "@IMG@";
            }
            if (_extensionList[extension] != null)
            {
                extension = (string) _extensionList[extension];
            }
            // Examples: "btn.png" gives "btn#@IMG@", "a/b.valdaza" gives "a\b#valdaza". Keys are
            // built without the content folder, so names must be relative to it.
            string key = Canonize(basePath) + "#" + extension;
            lock (Lock)
            {
                return (FileEntry) _fileEntryCache.GetObject(key, siteName);
            }
        }


        /// <summary>
        /// _handleSpecialCase
        /// </summary>
        FileEntry _handleSpecialCase(RenderingContext ctx, string searchName, string siteName)
        {
            if (String.IsNullOrEmpty(searchName))
            {
                return null;
            }
            string path = searchName;
            FileEntry fe = null;
            bool isHttp = false;
            bool isFile = false;
            bool isAbsolute = false;
            bool isRelative = false;
            int uriLen = -1;
            // A name resolved earlier in this session returns the memoised entry.
            if (ctx != null && ctx.Session != null)
            {
                fe = ctx.Session.GetFileEntry(searchName);
                if (fe != null)
                {
                    return fe;
                }
            }
            // Drive paths such as "c:\..." or "c:/..." are files; ".\" and "..\" or "../" are
            // relative; a leading '/' or '\' is absolute.
            if (path.Length > 2 && path[1] == ':')
            {
                if (path[2] == BSc)
                {
                    isFile = true;
                }
                else if (path[2] == FSc)
                {
                    isFile = true;
                }
            }
            else if (path.Length > 1 && path[0] == '.')
            {
                if (path[1] == BSc)
                {
                    isRelative = true;
                }
                else if (path.Length > 2 && path[1] == '.' && (path[2] == BSc || path[2] == FSc))
                {
                    isRelative = true;
                }
            }
            else if (path[0] == FSc)
            {
                isAbsolute = true;
            }
            else if (path[0] == BSc)
            {
                isAbsolute = true;
            }
            else if (path.Length > 4 && path.StartsWith("http", StringComparison.Ordinal))
            {
                // "http:" strips six characters and "https:" strips seven, which include the first
                // slash; the loop below removes up to five more.
                if (path[4] == ':')
                {
                    isAbsolute = true;
                    isHttp = true;
                    uriLen = 6;
                }
                else if (path[4] == 's' && path[5] == ':')
                {
                    isAbsolute = true;
                    isHttp = true;
                    uriLen = 7;
                }
            }
            else if (path.StartsWith("file:", StringComparison.Ordinal))
            {
                // "file:" strips five characters; the slashes after it go in the loop below.
                isFile = true;
                uriLen = 5;
            }
            // Plain names such as "scripts\a.valdaza" are not special cases. Null is returned so the
            // caller falls back to the key lookup.
            if (!isRelative && !isFile && !isAbsolute)
            {
                return null;
            }
            if (uriLen != -1)
            {
                path = UbiString.SubString(path, uriLen);
                int i = 0;
                while (i < path.Length && i < 5 && path[i] == FSc)
                {
                    i++;
                }
                path = UbiString.SubString(path, i);
            }
            if (isAbsolute && isHttp)
            {
                // Only the path after the host is kept: "host/x.gif" gives "/x.gif", and a bare
                // host gives "".
                int pos = path.IndexOf(FSc);
                if (pos >= 0)
                {
                    path = UbiString.SubString(path, pos);
                }
                else
                {
                    path = "";
                }
            }
            else if (isFile)
            {
                // A file path is tried against the path index first; a hit is memoised under the
                // original name.
                path = path.Replace(FSc, BSc);
                fe = GetFileEntryFromPath(path);
                if (fe != null)
                {
                    if (ctx != null && ctx.Session != null)
                    {
                        ctx.Session.SetFileEntry(searchName, fe);
                    }

                    return fe;
                }
            }
            // Relative names skip the root lookup and go straight to a bare entry.
            if (!isRelative)
            {
                // search in baseDictionaries
                IsolationBaseDirResult iResult = _isoleBaseDir(path, isAbsolute);
                DirEntry resDir = null;
                if (iResult.resKey != null)
                {
                    lock (_lockBaseDir)
                    {
                        resDir = (RootDirEntry) _baseDirectory[iResult.resKey];
                    }
                }
                if (iResult.resKey != null)
                {
                    // A fresh entry built on the matched root. It is not added to the key cache or
                    // the path index, only to the session memo.
                    fe = new FileEntry(_normalize(iResult.resPath), resDir);
                    if (ctx != null && ctx.Session != null)
                    {
                        ctx.Session.SetFileEntry(searchName, fe);
                    }
                    return fe;
                }
            }
            // Anything unresolved becomes a bare entry with no folder, still memoised in the
            // session.
            fe = new FileEntry(searchName, null);
            if (ctx != null && ctx.Session != null)
            {
                ctx.Session.SetFileEntry(searchName, fe);
            }

            return fe;
        }

        /// <summary>
        /// Normalize url like path
        /// </summary>
        static string _normalize(string path)
        {
            // Example: "/img//a.gif" gives "img/a.gif"; without a leading slash only the doubled
            // slashes are collapsed.
            if (!path.StartsWith("/"))
            {
                return path.Replace("//", "/");
            }
            return path.Substring(1).Replace("//", "/");
        }

        #region EVENTS

        /// <summary>
        /// Notify about a file system rename event 
        /// </summary>
        public void OnRename(object sender, RenamedEventArgs e)
        {
            // A rename goes through the same handler; the handler reads the old path from the
            // event arguments.
            OnFileSystemChange(sender, e);
        }

        /// <summary>
        /// Notify about a file system change event 
        /// </summary>
        public void OnFileSystemChange(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Stamped before filtering, so filtered events still delay the pending refresh.
                _lastNotify = DateTime.Now.Ticks;
                string path = e.FullPath;
                string path2 = null;
                FileSystemInfo entry = null;
                FileSystemInfo oldEntry = null;
                bool isDir = true;
                bool oldIsDir = true;
                WatcherChangeTypes watcherChangeType = e.ChangeType;
                // filtered file
                if (FilterFileSystem(path))
                {
                    return;
                }
                try
                {
                    // do this two times.. to reduce string operation proportionnally to nb event
                    // entry for .rename and .delete is always null
                    isDir = Directory.Exists(path);
                    entry = isDir ? (FileSystemInfo) new DirectoryInfo(path) : new FileInfo(path);

                    switch (watcherChangeType)
                    {
                        case WatcherChangeTypes.Deleted:
                            break;
                        case WatcherChangeTypes.Renamed:
                            break;
                        default:
                            // Created and changed paths take the file system's full name, so they
                            // meet the index key form.
                            path = entry.FullName;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    UbiLog.Exception(ex);
                }
                UbiValdazaPerfMonitor.IncrementResLockQueue();
                UbiValdazaPerfMonitor.IncrementResLockTotalCount();
                lock (Lock)
                {
                    UbiValdazaPerfMonitor.DecrementResLockQueue();
                    UbiValdazaPerfMonitor.IncrementOnFileSystemChange();

                    // update cache with new urlPath
                    FileEntry fileEntry = (FileEntry) _filePathCache[_pathKey(path)];
                    FileEntry fileEntry2 = null;

                    // removing the ValdazaServer.ValdazaServer.DYNIMAGE dir can  have some sctranges effect, let's remove it from the model
                    if (path.Contains(DIR_DYNIMAGES_LW))
                    {
                        if (fileEntry != null)
                        {
                            fileEntry.Invalidate();
                        }
                        return;
                    }

                    /////////////////////////////////////////////////
                    // uploaded file management.
                    if (e is RenamedEventArgs)
                    {
                        try
                        {
                            // Old path of a rename, used to take the entry out of the indexes.
                            path2 = ((RenamedEventArgs) e).OldFullPath;
                            // the old path is gone: a rename keeps the kind of the new one
                            oldIsDir = isDir;
                            oldEntry = oldIsDir ? (FileSystemInfo) new DirectoryInfo(path2) : new FileInfo(path2);
                            path2 = oldEntry.FullName;
                            // Entry indexed under the old path, if any.
                            fileEntry2 = (FileEntry) _filePathCache[_pathKey(path2)];
                        }
                        catch (Exception ex)
                        {
                            UbiLog.Exception(ex);
                        }
                    }
                    ///////////////////////////////////////////////////
                    /// limit update to site belonging to function of input.
                    ///////////////////////////////////////////////////
                    bool isMasterReadOnly = ValdazaServer.IsMasterReadOnlyS;
                    // With a read-only master, events on "_global" entries or on entries without a
                    // site are dropped entirely: no tree change, no version change, no refresh.
                    // Unindexed paths still pass.
                    if (fileEntry != null)
                    {
                        string isiteName = fileEntry.SiteName;
                        if (isMasterReadOnly)
                        {
                            if (isiteName == null || isiteName.Equals("_global"))
                            {
                                return;
                            }
                        }
                    }
                    if (watcherChangeType == WatcherChangeTypes.Created)
                    {
                        // le resource n'est pas init il faut l'initialiser
                        // uniquement si init sur modif dir
                        if (fileEntry == null)
                        {
                            // A new path that is not yet indexed is added; only a file result
                            // replaces the entry used by the callbacks.
                            Entry newEnt = AddEntryToCache(entry, isDir);
                            if (newEnt is FileEntry)
                            {
                                fileEntry = (FileEntry) newEnt;
                            }
                        }
                    }
                    else if (watcherChangeType == WatcherChangeTypes.Deleted)
                    {
                        // An unindexed deleted path is treated as a folder, since the file system
                        // can no longer tell.
                        if (fileEntry == null)
                        {
                            isDir = true;
                        }
                        RemoveEntryFromCache(entry, fileEntry, isDir);
                    }
                    else if (watcherChangeType == WatcherChangeTypes.Renamed)
                    {
                        // Removed under the old path, then added under the new one.
                        RemoveEntryFromCache(oldEntry, fileEntry2, oldIsDir);
                        AddEntryToCache(entry, isDir);
                    }

                    if (watcherChangeType == WatcherChangeTypes.Created)
                    {
                        // The callbacks can receive null, for example for folders and unindexed
                        // paths.
                        if (_fileManagerCb != null)
                        {
                            _fileManagerCb.AddFile(fileEntry);
                        }
                    }
                    else if (watcherChangeType == WatcherChangeTypes.Changed)
                    {
                        if (_fileManagerCb != null)
                        {
                            _fileManagerCb.ModFile(fileEntry);
                        }
                    }
                    else if (watcherChangeType == WatcherChangeTypes.Deleted)
                    {
                        if (_fileManagerCb != null)
                        {
                            _fileManagerCb.RemoveFile(fileEntry);
                        }
                    }
                    else if (watcherChangeType == WatcherChangeTypes.Renamed)
                    {
                        // Both calls get the same entry: the one looked up for the new path before
                        // it was added.
                        if (_fileManagerCb != null)
                        {
                            _fileManagerCb.RemoveFile(fileEntry);
                            _fileManagerCb.AddFile(fileEntry);
                        }
                    }

                    if (fileEntry != null && !fileEntry.IsFreshSave)
                    {
                        // Marked for reload unless the entry reports a fresh save.
                        fileEntry.NeedsReload = true;
                    }
                    string lowerS = path.ToLower();
                    // Versions go to the entry's site, then to the old entry's site, then to
                    // "_global".
                    string siteName = MASTER_DIR;
                    if (fileEntry != null)
                    {
                        siteName = fileEntry.SiteName;
                    }
                    else if (fileEntry2 != null)
                    {
                        siteName = fileEntry2.SiteName;
                    }

                    // Any path containing ".valdaza" raises the script version of the owning site, or
                    // of "_global" when no entry is known.
                    if (lowerS.Contains(".valdaza"))
                    {
                        _hasScriptChanged = true;
                        IncScriptVersion(siteName);
                    }
                    bool isData = false;
                    // These tests match anywhere in the lower-cased path, not only at its end.
                    if (lowerS.Contains(".bmp"))
                    {
                        isData = true;
                    }
                    if (lowerS.Contains(".gif"))
                    {
                        isData = true;
                    }
                    if (lowerS.Contains(".jpg"))
                    {
                        isData = true;
                    }
                    if (lowerS.Contains(".png"))
                    {
                        isData = true;
                    }
                    if (lowerS.Contains(".txt"))
                    {
                        isData = true;
                    }
                    // This test is case-sensitive on the raw path; a name ending in ".htm#" or
                    // ".html#" does not count as data.
                    if (path.Contains(".htm"))
                    {
                        if (!path.Contains(".htm#") && !path.Contains(".html#"))
                        {
                            isData = true;
                        }
                        if (fileEntry != null)
                        {
                            // Reload flags on an ".htm" entry are cleared even when the path is
                            // not counted as data.
                            fileEntry.NeedsReload = false;
                            fileEntry.MustBeLoad = false;
                        }
                    }
                    if (isData)
                    {
                        IncDataSourceVersion(siteName);
                    }
                    // The Run loop hands this on to the callback once events stop.
                    _refreshFlags = true;
                }
            }
            catch (Exception ex)
            {
                UbiLog.Exception(ex);
            }
        }

        /// <summary>
        /// is link
        /// </summary>
        static bool IsLink(string localPath)
        {
            // A path that is not a directory never counts as a link.
            if (!Directory.Exists(localPath))
            {
                return false;
            }
            // A directory counts as a link when it carries the reparse-point attribute.
            return (File.GetAttributes(localPath) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
        }


        /// <summary>Add a file system notification</summary>
        void _addFileNotification(string localPath, bool ignoreSubSearch)
        {
            // A missing path gets no watcher, and gets none later when it appears.
            if (!File.Exists(localPath) && !Directory.Exists(localPath))
            {
                return;
            }
            // A linked folder always gets its own watcher, whatever roots already cover it.
            if (IsLink(localPath))
            {
                ignoreSubSearch = true;
            }
            if (!ignoreSubSearch)
            {
                lock (_lockBaseDir)
                {
                    // A path that contains any registered root's local path (ordinal,
                    // case-sensitive) gets no watcher and relies on that root's recursive watcher.
                    // _registerDirectory calls this before it adds the new root, so a root never
                    // matches itself.
                    IEnumerator en = _baseDirectory.Values.GetEnumerator();
                    while (en.MoveNext())
                    {
                        string rootPath = ((RootDirEntry) en.Current).LocalPath;
                        if (localPath.Contains(rootPath))
                        {
                            // already watched.
                            return;
                        }
                        if (rootPath.Contains(localPath))
                        {
                            // already watched.
                        }
                    }
                }
            }
            // One recursive watcher per root covers file and folder names and write times.
            var watcher = new FileSystemWatcher();
            // modification ajout de WatcherChangeTypes.Changed
            watcher.InternalBufferSize = 524288;
            watcher.Error += OnError;
            watcher.Path = localPath;
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
            watcher.Changed += OnFileSystemChange; //WatcherChangeTypes.Changed
            watcher.Created += OnFileSystemChange;
            watcher.Deleted += OnFileSystemChange;
            watcher.Renamed += OnRename;
            // Events from all subfolders arrive here; the handler filters and routes them.
            watcher.IncludeSubdirectories = true;
            watcher.EnableRaisingEvents = true;
            lock (_watchers)
            {
                _watchers.Add(watcher);
            }
        }

        /// <summary>
        /// Notify about buffer overflow in filesystemWatcher
        /// </summary>
        public void OnError(object sender, ErrorEventArgs e)
        {
            // Only logged; no rescan follows, so changes lost in an overflow stay out of the index
            // until a later event touches the same path.
            UbiLog.Debug("WatchError buffer overflow in filesystemWatcher");
        }

        #endregion


        /// <summary>
        /// Build the file system representation from a specific directory
        /// </summary>
        void _addPath(string siteName, string versionSecKey, string currentPath, DirEntry projectRootDir,
                      DirEntry realRootDir, ValdazaDirectoryMapping map)
        {
            if (_monitor != null)
            {
                // The project path is registered with the loader monitor when one is present.
                _monitor.RegisterDirectory("root" + BSc + projectRootDir.ProjectPath);
            }
            var di = new DirectoryInfo(currentPath);
            // A missing folder is logged and adds nothing.
            if (!di.Exists)
            {
                UbiLog.Error("the path " + currentPath + "does not exist",
                             "the path " + currentPath + " does not exist");
                ValdazaServer.DisplayValdazaStateLn("the path " + currentPath + " does not exist");
                return;
            }
            DirectoryInfo[] dirs = di.GetDirectories();
            for (int i = 0; i < dirs.Length; i++)
            {
                string dirname = ValdazaElement.MakeString(dirs[i].Name);
                // Example: real root project path "img" and folder "ext" give "img\ext"; the
                // project side uses the project node's own path.
                string resPath = AppendPath(realRootDir.ProjectPath, dirname, BSc);
                string projectPath = AppendPath(projectRootDir.ProjectPath, dirname, BSc);
                // Filtered folder names are not added, and their contents are not scanned.
                if (!FilterFileSystem(dirname))
                {
                    DirEntry newRealRootDir = realRootDir.AddSubDir(dirname, resPath);
                    DirEntry newProjRootDir = projectRootDir.AddSubDir(dirname, projectPath);
                    if (newProjRootDir != null)
                    {
                        // Each root that reaches a project folder adds one reference, matching the
                        // decrement on folder removal.
                        newProjRootDir.IncRefCount();
                    }
                    string path = AppendPath(currentPath, dirname, BSc);
                    // Depth-first: a folder's subfolders are scanned before its own files.
                    _addPath(siteName, versionSecKey, path, newProjRootDir, newRealRootDir, map);
                }
            }
            FileInfo[] files = di.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                string fname = ValdazaElement.MakeString(files[i].Name);
                // File paths join with the platform separator, while folder paths above join with
                // a backslash.
                string path = currentPath + Path.DirectorySeparatorChar + fname;
                if (!FilterFileSystem(fname))
                {
                    _initFileEntry(siteName, versionSecKey, fname, path, realRootDir, projectRootDir, map);
                }
            }
        }


        /// <summary>
        /// Methode braingod
        /// Name must be lowerCase();
        /// realRootDir, source management
        /// projectRootDir, versioning management.
        /// </summary>
        FileEntry _initFileEntry(string siteName, string versionSecKey, string fileName,
                                 string fullPath, DirEntry realRootDir, DirEntry projectRootDir,
                                 ValdazaDirectoryMapping map)
        {
            // add 1 file to cache
            string projectPath = AppendPath(projectRootDir.ProjectPath, fileName, BSc);
            // The key, theme and colour come from the project path, so entries of different roots
            // at the same project path share one chain.
            IsolationResult pInfo = _isoleComponent(projectPath);
            var fe = new FileEntry(fileName, realRootDir);
            if (map != null)
            {
                // Embedded-resource and map-to-handler mappings flag every file scanned under
                // them.
                if (map.MappingMode == ValdazaMappingMode.EmbeddedResource)
                {
                    fe.IsEmbeddedResource = true;
                }
                else if (map.MappingMode == ValdazaMappingMode.MapToHandler)
                {
                    fe.IsNeedMapping = true;
                }
            }
            fe.SiteName = siteName;
            fe.ThemeName = pInfo.themeName;
            fe.ThemeColor = pInfo.themeColor;
            fe.VersionSecondaryKey = versionSecKey;
            // Case-sensitive test anywhere in the full path.
            if (fullPath.Contains(".bmp"))
            {
                fe.Device = "wml";
            }
            UbiValdazaPerfMonitor.IncrementResLockQueue();
            UbiValdazaPerfMonitor.IncrementResLockTotalCount();
            lock (Lock)
            {
                UbiValdazaPerfMonitor.DecrementResLockQueue();
                // Same key and site chain the entry as one more variant.
                _fileEntryCache.AddObject(pInfo.l1Key, siteName, fe);
            }
            if (realRootDir != null)
            {
                realRootDir.AddFileEntry(fileName, fe);
            }
            // The entry's parent is the resource folder, even when that folder is null.
            fe.ParentEntry = realRootDir;
            projectRootDir.AddFileEntry(fileName, fe);
            string lower = ValdazaElement.MakeString(_pathKey(fullPath));
            // A second entry for the same local path replaces the first in the path index.
            _filePathCache[lower] = (fe);
            return fe;
        }


        /// <summary>
        /// Append a path
        /// </summary>
        public static string AppendPath(string path1, string path2, string sep)
        {
            // No separator is added to an empty first part: ("", "a") gives "a", while ("x", "a")
            // gives "x" + sep + "a".
            string res = path1;
            if (res.Length > 0)
            {
                res += sep;
            }
            res += path2;
            return res;
        }

        /// <summary>
        /// Append a path
        /// </summary>
        public static string AppendPath(string path1, string path2, char sep)
        {
            string res = path1;
            if (res.Length > 0)
            {
                res += sep.ToString();
            }
            res += path2;
            return res;
        }


        /// <summary>
        /// return a debug String
        /// </summary>
        public string ToDebugString()
        {
            var log = new LogHelper(4);
            // Short mode without the directory tree.
            ToString(true, false, log);
            return log.ToString();
        }

        /// <summary>
        /// Dumps the directory tree, the ".valdaza" entries of the key cache, and the whole path index
        /// under Lock. It is meant for diagnostics only.
        /// </summary>
        public void ToString(bool shortMode, bool displayDir, LogHelper log)
        {
            UbiValdazaPerfMonitor.IncrementResLockQueue();
            UbiValdazaPerfMonitor.IncrementResLockTotalCount();
            lock (Lock)
            {
                UbiValdazaPerfMonitor.DecrementResLockQueue();
                log.AppendLn("===============================================");
                log.AppendLn("RootEntry");
                log.AppendLn("===============================================");
                log.NewLine();
                log.NewLine();
                if (displayDir)
                {
                    log.IncIndent();
                    RootDir.ToString(shortMode, log);
                    log.DecIndent();
                }
                log.AppendLn("===============================================");
                log.AppendLn("FileManager Cache");
                log.AppendLn("===============================================");
                log.NewLine();
                log.NewLine();
                IEnumerator en = _fileEntryCache.EntryEnumerator;
                while (en.MoveNext())
                {
                    var e = (FileEntry) en.Current;
                    if (!shortMode)
                    {
                        log.AppendLn(e.FileName + ":\n");
                    }
                    // Only ".valdaza" entries are dumped in detail; other names appear only in
                    // long mode.
                    if (e.FileName.Contains(".valdaza"))
                    {
                        log.IncIndent();
                        if (!shortMode)
                        {
                            log.AppendLn("key : " + e.FileName + "#" + e.Ext + "#" + e.SiteName);
                            log.AppendLn("variant :" + e.VariantKey + ":");
                            log.IncIndent();
                            e.ToString(shortMode, log);
                            log.DecIndent();
                            log.NewLine();
                            log.NewLine();
                        }
                        else
                        {
                            log.Append("key :");
                            log.Append(50, e.FileName + "#" + e.Ext + "#" + e.SiteName);
                            log.Append("variant :");
                            log.Append(50, e.VariantKey);
                            log.Append(" : ");
                            e.ToString(shortMode, log);
                        }
                        log.DecIndent();
                    }
                }
                log.NewLine();
                log.NewLine();
                log.AppendLn("===============================================");
                log.AppendLn("FilePath Cache");
                log.AppendLn("===============================================");
                log.NewLine();
                log.NewLine();
                // Every indexed path is listed with its entry.
                en = _filePathCache.Keys.GetEnumerator();
                while (en.MoveNext())
                {
                    var k = (string) en.Current;
                    var e = (FileEntry) _filePathCache[k];
                    log.Append("path :");
                    log.Append(100, k);
                    log.Append(" : ");
                    e.ToString(shortMode, log);
                }
            }
        }

        /// <summary>
        /// find the best base directory which begins the path
        /// </summary>
        RootDirEntry _findBestBaseDirectory(string filePath, bool isUrl)
        {
            lock (_lockBaseDir)
            {
                // In design mode the work and upload roots win by prefix, and everything else goes
                // to main.
                if (UbiCore.IsDesignMode)
                {
                    if (filePath.StartsWith(_workDir.LocalPath.ToLower()))
                    {
                        return _workDir;
                    }
                    if (filePath.StartsWith(_uploadDir.LocalPath.ToLower()))
                    {
                        return _uploadDir;
                    }
                    // in design mode if nothing match return registred dir in main
                    // see case http
                    return (RootDirEntry) _baseDirectory[MAIN_DIR];
                }
                // limited use of masterKey
                if (_map != null)
                {
                    string longestBasePath = "";
                    RootDirEntry bestHit = null;
                    foreach (RootDirEntry rootDir in _baseDirectory.Values)
                    {
                        string rootPath = rootDir.LocalPath;
                        if (isUrl)
                        {
                            rootPath = rootDir.CanonicalUrlPath;
                        }
                        if ((filePath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase)) &&
                            (rootPath.Length > longestBasePath.Length))
                        {
                            longestBasePath = rootPath;
                            bestHit = rootDir;
                        }
                    }
                    if (bestHit == null)
                    {
                        // No prefix match falls back to main.
                        bestHit = (RootDirEntry) _baseDirectory[MAIN_DIR];
                    }
                    return bestHit;
                }
                // Without a mapping file, main is always the starting root.
                return (RootDirEntry) _baseDirectory[MAIN_DIR];
            }
        }


        /// <summary>
        /// Path to resource .. works only with absolute path
        /// </summary>
        IsolationBaseDirResult _isoleBaseDir(string entryPath, bool isUrl)
        {
            var iResult = new IsolationBaseDirResult();
            // Empty input gives an all-null result.
            if (String.IsNullOrEmpty(entryPath))
            {
                return iResult;
            }
            // Matching runs on the lower-cased path; resPath keeps the original case.
            string filePath = entryPath.ToLower();
            RootDirEntry rootDir;
            lock (_lockBaseDir)
            {
                rootDir = _findBestBaseDirectory(filePath, isUrl);
            }
            char SEP = BSc;
            if (isUrl)
            {
                SEP = FSc;
                // A path outside the best root gives an all-null result.
                if (!filePath.StartsWith(rootDir.CanonicalUrlPath.ToLower()))
                {
                    return iResult;
                }
            }
            else
            {
                if (!filePath.StartsWith(rootDir.LocalPath.ToLower()))
                {
                    return iResult;
                }
            }
            int pos = -1;
            if (isUrl)
            {
                // Starting just before the end of the best root, the scan first finds the
                // separator that follows it, then each deeper one.
                pos = rootDir.CanonicalUrlPath.Length - 2;
            }
            else
            {
                pos = rootDir.LocalPath.Length - 2;
            }
            if (pos < -1)
            {
                pos = -1;
            }
            // Each folder prefix is probed in _baseDirectoryByPath. Example with roots "c:\web"
            // (main) and "c:\web\_valdaza_k" (_global): "c:\web\_valdaza_k\scripts\a.valdaza" hits
            // main first, then _global, and the longer hit replaces the first, giving site
            // "_global", parent "scripts" and file "a.valdaza".
            while ((pos + 1 < filePath.Length) && ((pos = filePath.IndexOf(SEP, pos + 1)) != -1))
            {
                int pos2 = pos;
                // A separator at index 0 probes the one-character prefix instead of an empty one.
                if (pos2 == 0)
                {
                    pos2 = 1;
                }
                string basePath = filePath.Substring(0, pos2);
                RootDirEntry rd = null;
                lock (_lockBaseDir)
                {
                    rd = (RootDirEntry) _baseDirectoryByPath[basePath];
                }

                if (rd != null)
                {
                    string refPath = null;
                    if (isUrl)
                    {
                        refPath = rd.CanonicalUrlPath;
                    }
                    else
                    {
                        refPath = rd.LocalPath;
                    }
                    string resPathLw = null;
                    string parentDir = null;
                    string parentDirLw = null;
                    string regKey = null;
                    string fileName = null;
                    string versionSecKey = null;
                    string resPath = UbiString.SubString(entryPath, refPath.Length);
                    string resPathLw1 = UbiString.SubString(filePath, refPath.Length);
                    // Drops the separator between the root and the rest.
                    if ((resPathLw1.Length >= 1) && (resPathLw1[0] == BSc))
                    {
                        resPath = UbiString.SubString(resPath, 1);
                        resPathLw1 = UbiString.SubString(resPathLw1, 1);
                    }
                    int pos1 = -1;
                    if (isUrl)
                    {
                        pos1 = resPathLw1.LastIndexOf(FSc);
                    }
                    else
                    {
                        pos1 = resPathLw1.LastIndexOf(BSc);
                    }
                    if (pos1 >= 0)
                    {
                        // The folder part always uses backslashes, so that it can walk the trees.
                        parentDir = UbiString.SubString(resPath, 0, pos1).Replace(FSc, BSc);
                        fileName = UbiString.SubString(resPath, pos1 + 1);
                        parentDirLw = parentDir.ToLower();
                        resPathLw = UbiString.SubString(resPathLw1, pos1 + 1);
                    }
                    else
                    {
                        fileName = resPath;
                        resPathLw = resPathLw1;
                    }
                    // The root's register key is split at its first '#' into site and secondary
                    // key.
                    string rp = rd.RegisterKey;
                    int pos3 = rp.IndexOf("#", StringComparison.Ordinal);
                    if (pos3 >= 0)
                    {
                        regKey = UbiString.SubString(rp, 0, pos3);
                        versionSecKey = UbiString.SubString(rp, pos3 + 1);
                    }
                    else
                    {
                        regKey = rp;
                    }
                    DirEntry parentEntry = rd;
                    if (parentDir != null)
                    {
                        // Looked up without creating the folder.
                        parentEntry = rd.GetDirEntry(parentDir, false);
                    }
                    // if the refPath is longer it's a better hit,
                    // the root path is always the last hit.
                    bool replaceResult = false;
                    // Local paths keep the longest root hit. URLs keep the first hit, unless it
                    // had no parent folder and a later one does.
                    if (iResult.resFilePath == null)
                    {
                        replaceResult = true;
                    }
                    else if (refPath.Length > iResult.resFilePath.Length && !isUrl)
                    {
                        replaceResult = true;
                    }
                    else if (isUrl && iResult.parentEntry == null && parentEntry != null)
                    {
                        replaceResult = true;
                    }
                    if (replaceResult)
                    {
                        iResult.resFilePath = refPath;
                        iResult.resKey = rp;
                        iResult.resPath = resPath;
                        iResult.resPathLw = resPathLw1;
                        iResult.FileName = fileName;
                        iResult.FileNameLw = resPathLw;
                        iResult.parentDir = parentDir;
                        iResult.parentDirLw = parentDirLw;
                        iResult.siteName = regKey;
                        iResult.versionSecKey = versionSecKey;
                        iResult.parentEntry = parentEntry;
                    }
                }
            }
            return iResult;
        }

        /// <summary>
        /// Determine the language
        /// </summary>
        class IsolationResult
        {
            #region fields
            #region public

            public string relPath;
            public string relPathLw;
            public string themeName;
            public string themeColor;
            public string language;
            public string extension;
            public string basePath;
            public string l1Key;
            #endregion
            #endregion
        }


        /// <summary>
        /// Determine the language
        /// </summary>
        IsolationResult _isoleComponent(string relPathParam)
        {
            var iResult = new IsolationResult();
            iResult.relPathLw = relPathParam.ToLower();
            iResult.relPath = relPathParam;
            // Determine file Type
            string dirBase = null;
            int i = 0;
            // The first listed prefix that starts the path is taken.
            while (dirBase == null && i < _search_dir.Length)
            {
                if (iResult.relPathLw.StartsWith(_search_dir[i]))
                {
                    dirBase = _search_dir[i];
                }
                else
                {
                    i++;
                }
            }
            if (dirBase != null)
            {
                dirBase = dirBase.ToLower();
                // The extra character removes the separator after the content folder.
                iResult.relPath = UbiString.SubString(iResult.relPath, dirBase.Length + 1);
                iResult.relPathLw = UbiString.SubString(iResult.relPathLw, dirBase.Length + 1);
            }

            // it's a theme :
            if (dirBase != null && dirBase.Contains(DIR_THEMES_LW))
            {
                string relPath = iResult.relPath;
                int pos = -1;
                iResult.themeName = DIR_DEFAULT;
                iResult.themeColor = DIR_DEFAULT;
                pos = relPath.IndexOf(BSc);
                if (pos >= 0)
                {
                    iResult.themeName = UbiString.SubString(relPath, 0, pos);
                    relPath = UbiString.SubString(relPath, pos + 1);
                }
                pos = relPath.IndexOf(BSc);
                if (pos >= 0)
                {
                    iResult.themeColor = UbiString.SubString(relPath, 0, pos);
                    relPath = UbiString.SubString(relPath, pos + 1);
                }
                iResult.relPath = relPath;
                iResult.relPathLw = iResult.relPath.ToLower();
            }
            // The extension is lowered and image extensions are mapped to "@IMG@" before the key
            // is built.
            iResult.extension = (GetExtension(iResult.relPath)).ToLower();
            iResult.basePath = (GetBasePath(iResult.relPath)).ToLower();
            if (_extensionList[iResult.extension] != null)
            {
                iResult.extension = (string) _extensionList[iResult.extension];
            }

            // The cache key drops the content folder, the theme folders and the extension's dot.
            // Image extensions collapse to "@IMG@". For "Themes\Blue\Dark\Btn.GIF", the key is
            // "btn#@IMG@", with theme "Blue" and colour "Dark". For "Scripts\a\b.valdaza", the key is
            // "a\b#valdaza".
            iResult.l1Key = Canonize(iResult.basePath).ToLower() + "#" + iResult.extension;
            iResult.basePath = ValdazaElement.MakeString(iResult.basePath);
            iResult.extension = ValdazaElement.MakeString(iResult.extension);
            iResult.l1Key = ValdazaElement.MakeString(iResult.l1Key);
            iResult.language = ValdazaElement.MakeString(iResult.language);
            iResult.relPath = ValdazaElement.MakeString(iResult.relPath);
            iResult.relPathLw = ValdazaElement.MakeString(iResult.relPathLw);
            iResult.themeColor = ValdazaElement.MakeString(iResult.themeColor);
            iResult.themeName = ValdazaElement.MakeString(iResult.themeName);
            return iResult;
        }

        // ///////////////////////////////////////////////////////////
        // Util
        // //////////////////////////////////////////////////////////

        /// <summary>
        /// filter windows file system
        /// </summary>
        public static bool FilterFileSystem(string path)
        {
            // Every test is a substring match on the lower-cased path, so "menu.aspx", "a.asp" and
            // "cvstools" are all skipped.
            string lPath = path.ToLower();
            if (lPath.Contains(DIR_DYNIMAGES_LW))
            {
                return true;
            }
            if (lPath.Contains(DIR_DYNCSS_LW))
            {
                return true;
            }
            if (lPath.Contains(EXT_BAK))
            {
                return true;
            }
            if (lPath.Contains(EXT_ASP))
            {
                return true;
            }
            if (lPath.Contains(EXT_ASPX))
            {
                return true;
            }
            if (lPath.Contains(EXT_SHTML))
            {
                return true;
            }
            if (lPath.Contains(DIR_CVS_LW))
            {
                return true;
            }
            if (lPath.Contains(DIR_SVN1))
            {
                return true;
            }
            if (lPath.Contains(DIR_SVN2))
            {
                return true;
            }
            // The ".#" test applies only at the start of the given text, that is to bare names in
            // scans and to whole paths in events.
            if (lPath.StartsWith(".#", StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Add a directory to available directories
        /// </summary>
        void _registerDirectory(string siteName, string versionSecKey, RootDirEntry rootDir, bool ignoreSubSearch)
        {
            // Example: site "mysite" with secondary key "work" gives "mysite#work".
            string key = siteName;
            if (versionSecKey != null)
            {
                key = key + "#" + versionSecKey;
            }
            // The watcher is added before the root enters the table, so the containment check
            // cannot match the root itself.
            _addFileNotification(rootDir.LocalPath, ignoreSubSearch);
            lock (_lockBaseDir)
            {
                // The register key is stored on the root, where _isoleBaseDir reads it back to
                // split site and secondary key.
                rootDir.RegisterKey = key;
                _baseDirectory[key] = rootDir;
                // The root is reachable by both its local path and its URL; registering the same
                // key again overwrites it.
                _baseDirectoryByPath[rootDir.LocalPath.ToLower()] = (rootDir);
                _baseDirectoryByPath[rootDir.CanonicalUrlPath.ToLower()] = (rootDir);
                // Only in design mode do "#work" and "#upload" keys set the special roots.
                if (UbiCore.IsDesignMode && key.Contains("#work"))
                {
                    _workDir = rootDir;
                }
                else if (UbiCore.IsDesignMode && key.Contains("#upload"))
                {
                    _uploadDir = rootDir;
                }
            }
        }


        /// <summary>
        /// Update mustBeLoad flag
        /// </summary>
        public void UpdateMustBeLoadFlag(RenderingContext ctx, FileEntry current)
        {
            // Looks up the chain of the current entry's relative path without its content folder,
            // within the entry's own site.
            IsolationResult iRes = _isoleComponent(current.ProjectPath);
            FileEntry fe = _getFileEntriesI(ctx, iRes.relPath, current.SiteName);
            UbiCustomizableManager cusManager = UbiCustomizableManager.Instance;
            // A variant with weight not above the current entry's weight can pass its load state
            // on.
            int votedWeight = cusManager.GetVariantWeight(current);
            for (; fe != null; fe = (FileEntry) fe.NextNode)
            {
                // Stops at the first variant in chain order that must be loaded and qualifies by
                // weight.
                if (fe.MustBeLoad && cusManager.GetVariantWeight(fe) <= votedWeight)
                {
                    current.MustBeLoad = true;
                    // Chain-resource data is copied only when the current entry has none of its
                    // own.
                    if (current.ChainResource == null)
                    {
                        current.IsChainResource = fe.IsChainResource;
                        ValdazaResource res = fe.ChainResource;
                        if (res != null)
                        {
                            // The resource is cloned so that the two entries do not share one
                            // mutable ValdazaResource.
                            current.ChainResource = (ValdazaResource) res.Clone();
                        }
                        else
                        {
                            current.ChainResource = null;
                        }
                    }
                    break;
                }
            }
        }


        /// <summary>
        /// ValdazaServer.ValdazaServer.Lock
        /// </summary>
        public UbiLock Lock { get; private set; }


        /// <summary>
        /// get the appropriate FileEntry Enum (filtred by site)
        /// </summary>
        public EntryEnumerator GetEntryEnumerator(string siteName)
        {
            // Enumerates only the chains of the given site.
            return _fileEntryCache.GetEntryEnumerator(siteName);
        }

        /// <summary>
        /// get fileEntry Enumerator
        /// </summary>
        public EntryEnumerator EntryEnumerator
        {
            get { return _fileEntryCache.EntryEnumerator; }
        }


        /// <summary>
        /// Service method.
        /// Get Path of register dir
        /// </summary>
        public DirEntry GetRegisterPath(string key)
        {
            lock (_lockBaseDir)
            {
                // Null when nothing is registered under that key.
                return (RootDirEntry) _baseDirectory[key];
            }
        }

        /// <summary>
        /// Service method.
        /// Get urlPath of register dir
        /// </summary>
        public string GetRegisterUrlPath(string key)
        {
            lock (_lockBaseDir)
            {
                var rd = (RootDirEntry) _baseDirectory[key];
                if (rd == null)
                {
                    return null;
                }
                // Null when nothing is registered under that key.
                return rd.CanonicalUrlPath;
            }
        }

        /// <summary>
        /// GetRegisterLocalPath
        /// </summary>
        public string GetRegisterLocalPath(string key)
        {
            lock (_lockBaseDir)
            {
                var rd = (RootDirEntry) _baseDirectory[key];
                if (rd == null)
                {
                    return null;
                }
                // Null when nothing is registered under that key.
                return rd.LocalPath;
            }
        }

        #region IMPLEMENTATION

        /// <summary>
        /// the projectRootDir
        /// </summary>
        public DirEntry RootDir { get; private set; }


        /// <summary>
        /// Main to simplify debug
        /// </summary>
        public static void main(string[] args)
        {
        }

        /// <summary>
        /// Update the filemap
        /// </summary>
        public override void Run()
        {
            // Endless polling loop.
            while (true)
            {
                UbiCore.Sleep(1000);
                // Refreshes only once the last event is older than 20000 ticks, so a burst of
                // events yields one refresh after it ends.
                if (DateTime.Now.Ticks - _lastNotify > 20000)
                {
                    if (_refreshFlags)
                    {
                        if (_fileManagerCb != null)
                        {
                            // Tells the callback whether a script changed since the last refresh,
                            // then clears that flag.
                            _fileManagerCb.RefreshProjectTree(_hasScriptChanged);
                            _hasScriptChanged = false;
                        }
                        // The pending flag is cleared even without a callback, while the
                        // script-change flag is kept for a later one.
                        _refreshFlags = false;
                    }
                }
            }
        }

        /// <summary>
        /// cancel the current refresh
        /// </summary>
        public void CancelRefresh()
        {
            // A later watcher event sets the flag again.
            _refreshFlags = false;
        }

        /// <summary>
        /// Set the file notifier call back object
        /// </summary>
        public FileManagerCb FileNotifierCB
        {
            set { _fileManagerCb = value; }
        }

        /// <summary>
        /// Clean the file manager for an isite
        /// </summary>
        public void RemoveFileForSite(string siteName)
        {
        }


        /// <summary>
        /// Format an URI
        /// Really usefull but a real pain since .Net not support File:///c:/... path ??? why ??? 
        /// </summary>
        public static string FormatURI(string path)
        {
            string res;
            if (path.Length > 2 && path[1] == ':')
            {
                res = "file:///";
                res += path[0];
                res += "|";
                char c = path[2];
                if (c != BSc && c != FSc)
                {
                    res += "/";
                }
                res += UbiString.SubString(path, 2);
            }
            else
            {
                res = path;
            }
            // Every backslash becomes a slash, also in paths that are not drive paths.
            return res.Replace(BSc, FSc);
        }


        /// <summary>
        /// Canonisation d'un path
        /// a logiser...
        /// </summary>
        public static string Canonize(string path)
        {
            // Example: "A/B" gives "a\b".
            return path.ToLower().Replace(FSc, BSc);
        }


        /// <summary>
        /// Extract the basePath (path without extension)
        /// </summary>
        public static string GetBasePath(string path)
        {
            if (path == null)
            {
                return "";
            }
            // remove extension
            int pos = path.LastIndexOf(EXTSEP);
            if (pos >= 0)
            {
                // Cuts at the last dot anywhere in the path: "a\b.c.txt" gives "a\b.c".
                return UbiString.SubString(path, 0, pos);
            }
            return path;
        }


        /// <summary>
        /// Extract the basePath (path without extension)
        /// </summary>
        public static string GetBasePathWithoutExtension(string path)
        {
            if (path == null)
            {
                return "";
            }
            // remove extension
            int pos = path.LastIndexOf(BSc);
            if (pos >= 0)
            {
                // Returns the part before the last backslash: "c:\toto\ab.txt" gives "c:\toto",
                // and a name without a backslash is returned whole.
                return UbiString.SubString(path, 0, pos);
            }
            return path;
        }


        /// <summary>
        /// Extract the fileName  : "c:/toto/ab.txt" returns "ab.txt"
        /// </summary>
        public static string GetFileName(string path)
        {
            if (path == null)
            {
                return "";
            }
            int pos = path.LastIndexOf(BSc);
            if (pos >= 0)
            {
                return UbiString.SubString(path, pos + 1);
            }
            return path;
        }

        /// <summary>
        /// Extract file extension
        /// </summary>
        public static string GetExtension(string path)
        {
            // remove extension
            if (path == null)
            {
                return "";
            }
            int pos = path.LastIndexOf(EXTSEP);
            if (pos >= 0)
            {
                // Returns the text after the last dot without the dot, case kept: "a.TXT" gives
                // "TXT"; no dot gives "".
                return UbiString.SubString(path, pos + 1);
            }
            return "";
        }


        /// <summary>
        /// Append a path
        /// </summary>
        public static string AppendLocalPath(string folder, string path, bool isResource)
        {
            char SEP = BSc;
            if (isResource)
            {
                SEP = '.';
            }
            // One separator is kept between the parts, and all separators become SEP. Example:
            // ("c:/web", "_valdaza_k", false) gives "c:\web\_valdaza_k"; ("Valdaza.Kernel",
            // "a/b.gif", true) gives "Valdaza.Kernel.a.b.gif".
            if (folder.Length > 0 && folder[folder.Length - 1] != SEP)
            {
                folder += SEP.ToString();
            }
            if (path[0] == SEP)
            {
                path = path.Substring(1);
            }
            return folder.Replace(FSc, SEP).Replace(BSc, SEP) + path.Replace(FSc, SEP).Replace(BSc, SEP);
        }

        /// <summary>
        /// Append a path ovoid subsequent separator
        /// </summary>
        public static string AppendUrlPath(string folder, string path, bool isResource)
        {
            char SEP = FSc;
            if (isResource)
            {
                SEP = '.';
            }
            // Same as AppendLocalPath but with '/' as the separator. For example, "/" and "_valdaza_k"
            // give "/_valdaza_k".
            if (folder.Length > 0 && folder[folder.Length - 1] != SEP)
            {
                // Example: ("/site/", "img\x.gif") gives "/site/img/x.gif".
                folder += SEP.ToString();
            }
            if (path[0] == SEP)
            {
                path = path.Substring(1);
            }
            return folder.Replace(FSc, SEP).Replace(BSc, SEP) + path.Replace(FSc, SEP).Replace(BSc, SEP);
        }

        #endregion
        #endregion
        #region Nested type: FmState

        /// <summary>
        /// Per-site counters: the script version rises on ".valdaza" events and AddPath, the data
        /// version on data-file events and AddPath.
        /// </summary>
        class FmState
        {
            #region contract

            /// <summary>
            /// Init with default value
            /// </summary>
            public FmState()
            {
                DataSourceVersion = 0;
                ScriptVersion = 0;
            }

            /// <summary>
            /// Init with given value
            /// </summary>
            public FmState(int scriptVersion, int dataSourceVersion)
            {
                ScriptVersion = scriptVersion;
                DataSourceVersion = dataSourceVersion;
            }

            #endregion
            #region view

            /// <summary>
            /// ScriptVersion
            /// </summary>
            public int ScriptVersion { get; private set; }

            /// <summary>
            /// ScriptVersion
            /// </summary>
            public int DataSourceVersion { get; private set; }

            #endregion
            #region method

            /// <summary>
            /// increment the state
            /// </summary>
            public void IncScriptVersion()
            {
                // Counters only move upward here; only CleanAll resets them, by dropping the
                // state.
                ScriptVersion++;
            }

            /// <summary>
            /// increment the state
            /// </summary>
            public void IncDataSourceVersion()
            {
                DataSourceVersion++;
            }

            #endregion
        }
        #endregion
    }

    #endregion
}

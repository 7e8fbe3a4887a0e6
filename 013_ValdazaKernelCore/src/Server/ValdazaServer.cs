/*
 * Hosts the process-wide engine object that turns each web request, mail or internal PDF call into
 * a rendered page. It registers masters (a main resource file plus base paths), loads and compiles
 * them through one resource manager per master key, builds sites within a master on demand, and
 * keeps one engine session per browser session and site. A request goes through
 * ProcessValdazaRequest, then GetResourceManager, InitSite, GetSession, CheckReload and
 * _handleException, and finally session.ProcessRequest. During rendering the current session is
 * kept in a thread-id map, so code running inside the render can reach it through CurrentSession.
 * Shared state lives in lock-guarded tables: sites, sessions, resource managers, compile contexts
 * keyed "master#site#", and load errors keyed "master#site". For each error key the first error is
 * kept and reported until a reload or an invalidation clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading;

using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.FileManager;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Http;

using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.Variable;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.Log;
using Valdera.Kernel.Meta;
using System.Windows.Forms;
using Valdera.Kernel.Web;
using Valdera.Kernel.Web.Mail;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// ValdazaServer is a singleton object taking in charge the processing
    /// of valdaza xml page.
    /// </summary>
    public sealed class ValdazaServer : IWebServerNotify, ISessionHandler
    {
        /// <summary>
        /// Lazily filled by the Server getter. It is assigned before Init runs, so a call to Server
        /// made while Init is still building the render engine or the world gets this same object
        /// instead of creating a second one.
        /// </summary>
        static ValdazaServer _valdazaServer;

        /// <summary>
        /// Scratch buffer created by Init. It is replaced with an empty one each time the debug
        /// banner is built.
        /// </summary>
        StringBuilder _debugBuff;

        /// <summary>
        /// Current rendering context
        /// </summary>
        public RenderEngine RenderEngine { get; private set; }

        /// <summary>
        /// Cap on authorized sessions, read by _canCreateSession. Any negative value (the default
        /// -1) means no cap. 0 means no session is ever authorized. A positive N refuses
        /// authorization once N authorized sessions are already cached.
        /// </summary>
        public int MaxSessions { get; set; } = -1;

        /// <summary>
        /// Cache of file system registered
        /// </summary>
        public UbiHashtable RegisteredMasters { get; }

        /// <summary>
        /// Site cache
        /// </summary>
        public UbiHashtable SiteCache { get; } = new UbiHashtable();

        /// <summary>
        /// session tables
        /// </summary>
        public UbiHashtable SessionCache { get; } = new UbiHashtable();

        /// <summary>
        /// instrumentation (no interruption counter)
        /// </summary>
        public ValdazaCounter Counters { get; private set; }

        /// <summary>
        /// List the session
        /// </summary>
        public UbiList<ISession> SessionList
        {
            get
            {
                lock (SessionCache)
                {
                    // Copies the values into a new list while the lock is held, so callers can
                    // iterate the result while sessions are added or removed.
                    var list = new UbiList<ISession>();
                    foreach (ValdazaSession ses in SessionCache.Values)
                    {
                        list.Add(ses);
                    }
                    return list;
                }
            }
        }

        /// <summary>
        /// Forwards to the event handler when one is set; with no handler the call does nothing.
        /// </summary>
        public void UpdateValdazaSessionParameters(ValdazaSession session)
        {
            if (EventHandler != null)
                EventHandler.UpdateValdazaSessionParameters(session);
        }

        //==============================================================
        // EVENT HANDLER
        //==============================================================
        public ValdazaEventHandler EventHandler { get; set; }
        /// <summary>
        /// After each successful reload, _checkStateDelegate calls NotifyChange(null) on this
        /// notifier. It may stay null.
        /// </summary>
        public ValdazaNotify Notifier { get; set; }

        //==============================================================
        // CONSTRUCTOR
        //==============================================================
        private ValdazaServer()
        {
            // Field initialisers run before this body, so _registrationLock already exists here.
            // The registered-master table and the world table are both built on it, which lets
            // AddWorld and the master-registration code share one lock.
            RegisteredMasters = new UbiHashtable(_registrationLock);
            _worldTable = new UbiHashtable(_registrationLock);

            if (ValdazaEnvironment.MonitorPerformance)
            {
                UbiValdazaPerfMonitor.Initialize();
            }

            // From here on this object answers the session-handler interface (GetSessionList,
            // InvalidateSession) for the registry.
            SbfSessionHandlerRegistry.RegisterSessionHandler(this);
        }

        /// <summary>
        /// Second half of construction, called by the Server getter only after the instance is
        /// stored in the static field. Because of that order, anything created here that reads
        /// ValdazaServer.Server receives this instance.
        /// </summary>
        private void Init()
        {
            // The Counters property stays null when counters are disabled.
            if (ValdazaEnvironment.CountersEnabled)
                Counters = new ValdazaCounter(null);
            _debugBuff = new StringBuilder();
            RenderEngine = new RenderEngine(this);
            // The thread-to-session map is created here, so the Session setter, RemoveSession()
            // and CurrentSession only work once Init has run.
            _threadSession = new UbiHashtable();
            World = new ValdazaWorld();
            World.Init();

            // The customizable-property table is rebuilt from scratch. It is cleared, then filled
            // in a set order with the site name, version key, device, version, language parts and
            // theme entries. Freeze is called only once that list is complete.
            var customizableManager = UbiCustomizableManager.Instance;
            customizableManager.ClearProperties();
            customizableManager.AddProperties(ValdazaResourceStrings.SITENAME, 1048576, "_global", 128);
            customizableManager.AddProperties(ValdazaResourceStrings.VERSIONSECKEY, 524288, null, 64);
            customizableManager.AddProperties(ValdazaResourceStrings.DEVICE, 262144);
            customizableManager.AddProperties(ValdazaResourceStrings.VERSION, 131072);
            customizableManager.AddProperties(ValdazaResourceStrings.LANGUAGE, 65536);
            customizableManager.AddProperties(ValdazaResourceStrings.LANGUAGE_COUNTRY, 32768);
            customizableManager.AddProperties(ValdazaResourceStrings.LANGUAGE_VARIANT, 16384);
            customizableManager.AddProperties(ValdazaResourceStrings.THEME_NAME, 8192, null, 4096);
            customizableManager.AddProperties(ValdazaResourceStrings.THEME_COLOR, 2048, FileManager.FileManager.DIR_DEFAULT, 1024);
            customizableManager.Freeze();

            _compileContextExtender = new UbiHashtable();
            _engineExtender = new UbiHashtable();
            // Seeded from the clock ticks truncated to an int. It is only used to build the keys
            // made by GetNewSession.
            _randGen = new Random((int)DateTime.Now.Ticks);

            _verifyCoreFactories();

            if (!ValdazaEnvironment.DisableApplicationFilter)
                UbiHttpApplication.RegisterHttpApplicationFilter(new ValdazaHttpApplicationFilter());
        }

        // A method of its own: the factories of the element classes register in World, and Mono
        // runs their static initialisers when the method that uses them is compiled.
        private static void _verifyCoreFactories()
        {
            ((UbiDomain)ValdazaElement.FACTORY).Verify();
            ((UbiDomain)ValdazaConditionalElement.FACTORY).Verify();
            ((UbiDomain)ValdazaRenderActionElement.FACTORY).Verify();
            ((UbiDomain)ValdazaRenderChainedElement.FACTORY).Verify();
            ((UbiDomain)ValdazaRenderContainerElement.FACTORY).Verify();
            ((UbiDomain)ValdazaRenderElement.FACTORY).Verify();
            ((UbiDomain)ValdazaResource.FACTORY).Verify();
        }

        /// <summary>
        /// Compile contexts are keyed "master#site#" for the master-wide ("_global") and per-site
        /// contexts. Contexts added by RegisterSessionCompileContext use "master#site#sessionKey".
        /// The per-site and per-master clean methods match on the shape of these keys.
        /// </summary>
        readonly UbiHashtable _progCompileContextCache = new UbiHashtable();
        /// <summary>
        /// Load and compile errors, keyed "master#site", with "_global" as the site part for
        /// master-level errors. See _setException for why only the first error per key is kept.
        /// </summary>
        readonly UbiHashtable _exceptionCache = new UbiHashtable();

        /// <summary>
        /// Singleton pattern
        /// </summary>
        public static ValdazaServer Server
        {
            get
            {
                // Lazy creation without a lock: the constructor runs, then the field is set, then
                // Init runs.
                if (_valdazaServer == null)
                {
                    _valdazaServer = new ValdazaServer();
                    _valdazaServer.Init();
                }
                return _valdazaServer;
            }
        }

        public static UbiCSharpObject.Domain DefaultDomain = new UbiCSharpObject.Domain(typeof(ValdazaServer));

        //==============================================================
        // SECONDARY CACHE
        //==============================================================
        ISecondaryCache _secCache;

        /// <summary>
        /// Only one secondary cache is kept, and a later call replaces the earlier one. The debug
        /// banner reads its statistics and can invalidate it or force a recount.
        /// </summary>
        public void RegisterSecondaryCache(ISecondaryCache secCache)
        {
            _secCache = secCache;
        }

        //==============================================================
        // CACHE MANAGER
        //==============================================================
        private readonly UbiHashtable _resourceManagers = new UbiHashtable();

        //==============================================================
        // HANDLER FACTORY METHOD
        //==============================================================
        UbiServlet.Handler _handler;
        UbiServlet.Handler _debugHandler;

        /// <summary>
        /// Each handler is built at most once, even when several servlets call this, and the first
        /// servlet passed is the one kept. The debug handler is only added in maintenance mode.
        /// </summary>
        public void AddDefaultHandler(UbiServlet servlet)
        {
            if (_handler == null)
                _handler = new ValdazaHandler(this, servlet, "defaultsgx");
            if (ValdazaEnvironment.IsMaintenanceMode)
            {
                if (_debugHandler == null)
                    _debugHandler = new ValdazaDebugHandler(this, servlet, "debugsgx");
            }
        }

        public void AddDebugHandler(UbiServlet servlet)
        {
            if (ValdazaEnvironment.IsMaintenanceMode)
            {
                if (_debugHandler == null)
                    _debugHandler = new ValdazaDebugHandler(this, servlet, "debugsgx");
            }
        }

        //==================================================
        // SERVER STATUS
        //==================================================
        // site registration
        //--------------------------------------------------
        // we use here a smart algorithm to garanty that
        // only one thread at a time try to create and 
        // initialize theSite
        // the first thread who see no site will create
        // the site object (site will be know), but will
        // secure its access thanks to the synchronized
        // part... all threads who see the site will
        // try to get it and will block unless the whole
        // initialization is done.
        //--------------------------------------------------

        //==============================================================
        // SITE MANAGEMENT
        //==============================================================
        public ValdazaSite GetSite(string siteName)
        {
            return _lookupSite(siteName);
        }

        /// <summary>
        /// Every site-table key is the lower-cased site name, so "Shop" and "shop" name the same
        /// site. A null name throws from ToLower.
        /// </summary>
        private ValdazaSite _lookupSite(string siteName)
        {
            lock (SiteCache.SyncRoot)
            {
                return (ValdazaSite)SiteCache[siteName.ToLower()];
            }
        }

        /// <summary>
        /// Removes a site from the table only. Its sessions, resources and compile contexts are
        /// cleared by InvalidateSite, which calls this as its last step. The in-memory site count
        /// sent to the performance monitor is then refreshed.
        /// </summary>
        private void _removeSite(string siteName)
        {
            lock (SiteCache.SyncRoot)
            {
                var site = (ValdazaSite)SiteCache[siteName.ToLower()];
                if (ValdazaEnvironment.CountersEnabled && site != null)
                    site.Counters.RemoveObject(site);
                SiteCache.Remove(siteName.ToLower());
                UbiValdazaPerfMonitor.SetSiteInMemoryCount(SiteCache.Count);
            }
        }

        //==============================================================
        // SITE FACTORY
        //==============================================================
        public ValdazaSite InitGlobalSite(string masterKey)
        {
            // Switches the shared mode field to NoSite before building the "_global" site. From
            // then on InitSite skips site-folder registration for every site it builds.
            _serverMode = ValdazaServerModeEnum.NoSite;
            return InitSite(masterKey, "_global");
        }

        /// <summary>
        /// Returns the cached site for the name, building it on first use. Building has two phases:
        /// the empty site is published under the site-table lock, then filled under the site's own
        /// lock. Any thread that finds the published site also takes that site lock below, so it
        /// waits until the builder has finished.
        /// </summary>
        public ValdazaSite InitSite(string masterKey, string siteName)
        {
            ValdazaSite site = null;
            bool containsSite = false;
            lock (SiteCache.SyncRoot)
            {
                // first try to find the site
                site = (ValdazaSite)SiteCache[siteName.ToLower()];
                // A cached site whose master key differs from the requested one is dropped
                // entirely (sessions, resources, contexts) and rebuilt under the new key. A cached
                // site with no master key yet is reused as is.
                if (site != null && site.MasterKey != null && !site.MasterKey.Equals(masterKey))
                {
                    InvalidateSite(site.SiteName);
                    site = null;
                }
                if (site == null)
                {
                    // at this point we have:
                    // - the first thread who read (couldn't get) the site create the site
                    // - all other thread will only read the cache and see the site so
                    // site != null.
                    site = new ValdazaSite(this, siteName);
                    SiteCache[siteName.ToLower()] = site;
                    UbiValdazaPerfMonitor.SetSiteInMemoryCount(SiteCache.Count);

                    // the site initialization is done outside the table lock:
                    // it locks the ValdazaSite and, given that no other thread will see a
                    // broken site, the table lock can be released.
                    containsSite = true;
                }
            }//end lock               

            // We lock ValdazaSite, Specifically for CLEAN operation
            lock (site.SiteLock)
            {
                // Only the thread that created the site initialises it. Every other caller just
                // passes through the lock and returns the finished site.
                if (containsSite)
                {
                    if (EventHandler != null)
                        EventHandler.StartValdazaSite(site);
                    try
                    {
                        // The master key must be set before GetProgCompileContext, which registers
                        // variables on this site through the master's callback. It must also be
                        // set before the folder setup below, which reads site.MasterKey.
                        site.MasterKey = masterKey;
                        // gestion du CProgDefContext, le deal, c'est que dans un site multithreade
                        // chaque session doit avoir son propre context de compilation et en plus ce 
                        // context doit etre recre lorsque le fichier est recharge par le resourceManager
                        ProgCompileContext ctx = GetProgCompileContext(masterKey, site);
                        site.ProgCompileContext = ctx;

                        // Uses the site name as the folder name, a relative path, "work" as the
                        // version key, and the upload folder for storage.
                        InitSite(site, siteName, siteName, true, "work", true);
                        if (EventHandler != null)
                            EventHandler.EndInitValdazaSite(site);
                    }
                    catch (Exception ex)
                    {
                        UbiLog.Exception(ex);
                        // On failure the error is logged and recorded under this master and site.
                        // The site is then invalidated so the next request rebuilds it. A second
                        // failure during that invalidation is only logged.
                        _setException(masterKey, siteName, new UbiException(ex, "An error occurs during site registration for :" + siteName));
                        try
                        {
                            UbiLog.Debug("InvalidateSite site:" + siteName);
                            Server.InvalidateSite(siteName);
                        }
                        catch (Exception ex2)
                        {
                            UbiLog.Exception(ex2);
                        }
                    }
                }// end if (containsSite) 
                // The site is returned even when its initialisation failed.
                return site;
            } // end lock
        }

        /// <summary>
        /// Sets a site's folder paths and brings the master's resources up to date for it. It needs
        /// site.MasterKey and site.ProgCompileContext to be set already, as the public InitSite
        /// does before calling it. When TimingMonitor is on, each stage is wrapped in a timing
        /// task.
        /// </summary>
        public void InitSite(ValdazaSite site, string siteName, string dir, bool isRel, string versionSecKey, bool valdazaInUpload)
        {
            if (ValdazaEnvironment.TimingMonitor)
                UbiMonitor.GetMonitor("startup").StartTask("InitSite");
            if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                UbiLog.DataLog("VALDAZA", "Init Site : " + siteName);
            try
            {
                DisplayValdazaStateLn("");
                DisplayValdazaStateLn("=====================================================================================");
                DisplayValdazaStateLn("add Folder to fileManager :" + siteName);
                DisplayValdazaStateLn("=====================================================================================");
                DisplayValdazaStateLn("");
                DisplayValdazaStateLn("add Folder to fileManager :" + siteName);

                if (ValdazaEnvironment.TimingMonitor)
                    UbiMonitor.GetMonitor("startup").StartTask("AddSiteFolder");

                string[] sitePaths = null;
                ValdazaResourceManager rm = null;
                string masterKey = site.MasterKey;
                ProgCompileContext ctx = site.ProgCompileContext;
                try
                {
                    string valdazaLocalPath = null;
                    string valdazaUrlPath = null;
                    // The storage folder is the upload folder followed by the master's own
                    // directory name from FileManager.ValdazaDirectory, with the BSc separator
                    // before each segment.
                    string uploadDir = FileManager.FileManager.BSc + FileManager.FileManager.DIR_UPLOAD;
                    string valdazaDir = FileManager.FileManager.ValdazaDirectory(masterKey);
                    string valdazaPath = uploadDir + FileManager.FileManager.BSc + valdazaDir;

                    // In MultiSite mode the path is prefixed by dir, which is the site name when
                    // called from InitSite(masterKey, siteName). In OneSite mode there is no
                    // prefix, so every site of the master gets the same folder. The URL form is
                    // the same path with each BSc replaced by FSc. In NoSite mode both paths stay
                    // null.
                    if (valdazaInUpload)
                    {
                        if (_serverMode == ValdazaServerModeEnum.MultiSite)
                        {
                            valdazaLocalPath = dir + valdazaPath;
                            valdazaUrlPath = dir + valdazaPath.Replace(FileManager.FileManager.BSc, FileManager.FileManager.FSc);
                        }
                        else if (_serverMode == ValdazaServerModeEnum.OneSite)
                        {
                            valdazaLocalPath = valdazaPath;
                            valdazaUrlPath = valdazaPath.Replace(FileManager.FileManager.BSc, FileManager.FileManager.FSc);
                        }
                    }
                    else
                    {
                        valdazaLocalPath = dir;
                        valdazaUrlPath = dir;
                    }

                    // No folder is registered in NoSite mode. sitePaths then stays null and the
                    // site's paths keep their earlier values.
                    if (_serverMode == ValdazaServerModeEnum.OneSite || _serverMode == ValdazaServerModeEnum.MultiSite)
                    {
                        sitePaths = RegisterSiteFolder(siteName, valdazaLocalPath, valdazaUrlPath, isRel, masterKey, versionSecKey, site.LoadPerso);
                    }
                }
                finally
                {
                    if (ValdazaEnvironment.TimingMonitor)
                        UbiMonitor.GetMonitor("startup").EndTask("AddSiteFolder");
                }

                if (sitePaths != null)
                {
                    site.SiteLocalPath = sitePaths[0];
                    site.SiteUrlPath = sitePaths[1];
                }

                DisplayValdazaStateLn("");
                DisplayValdazaStateLn("=====================================================================================");
                DisplayValdazaStateLn("Update the RM State");
                DisplayValdazaStateLn("=====================================================================================");
                DisplayValdazaStateLn("");

                if (ValdazaEnvironment.TimingMonitor)
                    UbiMonitor.GetMonitor("startup").StartTask("postLoad2");
                try
                {
                    // The true argument sits where CheckReload passes mayBypassPostload. No reload
                    // delegate is given, so an error here propagates to the public InitSite, which
                    // records it.
                    rm = GetResourceManager(masterKey);
                    rm.CheckState(site, siteName, null, masterKey, ctx, true, null, null);
                }
                finally
                {
                    if (ValdazaEnvironment.TimingMonitor)
                        UbiMonitor.GetMonitor("startup").EndTask("postLoad2");
                }

                DisplayValdazaStateLn("");
                DisplayValdazaStateLn("========================================================");
                DisplayValdazaStateLn("Resource Listing");
                DisplayValdazaStateLn("========================================================");
                DisplayValdazaStateLn("");

                if (ValdazaEnvironment.TimingMonitor)
                    UbiMonitor.GetMonitor("startup").StartTask("displayResource");
                try
                {
                    // Runs after CheckState, so the listing reflects the state that was just
                    // checked.
                    rm.DisplayResource(site, ctx);
                }
                finally
                {
                    if (ValdazaEnvironment.TimingMonitor)
                        UbiMonitor.GetMonitor("startup").EndTask("displayResource");
                }
            }
            finally
            {
                if (ValdazaEnvironment.TimingMonitor)
                {
                    UbiMonitor.GetMonitor("startup").EndTask("InitSite");
                    UbiMonitor.GetMonitor("startup").DumpPerf();
                    UbiMonitor.Monitor.DumpPerf();
                }
            }
        }

        /// <summary>
        /// Resolves a site's local and URL folders and returns them as {local, url}. With isRel and
        /// a file manager, both are appended to the file manager's "main" registered paths, and
        /// both are built from localPath. In that case urlPath is only used when paths are
        /// absolute.
        /// </summary>
        public string[] RegisterSiteFolder(string siteName, string localPath, string urlPath, bool isRel, string masterKey, string versionSecKey, bool mayLoadPerso)
        {
            string siteLocalPath = null;
            string siteUrlPath = null;
            FileManager.FileManager fileManager = GetResourceManager(masterKey).FileManager;
            if (ValdazaEnvironment.TimingMonitor)
                UbiMonitor.GetMonitor("startup").StartTask("addPath");
            try
            {
                if (isRel && fileManager != null)
                {
                    siteLocalPath = FileManager.FileManager.AppendLocalPath(fileManager.GetRegisterLocalPath("main"), localPath, false);
                    siteUrlPath = FileManager.FileManager.AppendUrlPath(fileManager.GetRegisterUrlPath("main"), localPath, false);
                }
                else
                {
                    siteLocalPath = localPath;
                    siteUrlPath = urlPath;
                }
                // Creates the local folder if it is missing. It is registered with the file
                // manager under the site name and version key only when mayLoadPerso is set.
                Directory.CreateDirectory(siteLocalPath);
                if (mayLoadPerso && fileManager != null)
                    fileManager.AddPath(siteName, versionSecKey, siteLocalPath, "", siteUrlPath);
            }
            finally
            {
                if (ValdazaEnvironment.TimingMonitor)
                    UbiMonitor.GetMonitor("startup").EndTask("addPath");
            }
            return new string[] { siteLocalPath, siteUrlPath };
        }

        /// <summary>
        /// Builds a site for design-time use and puts it straight into the site cache. There is no
        /// folder registration, no resource check and no two-phase locking as in InitSite. Any site
        /// already cached under the name is replaced without being invalidated.
        /// </summary>
        public ValdazaSite AddDesignTimeSite(string siteName, string masterKey)
        {
            var site = new ValdazaSite(this, siteName);
            site.MasterKey = masterKey;
            ProgCompileContext ctx = GetProgCompileContext(masterKey, site);
            site.ProgCompileContext = ctx;
            ValdazaResourceManager rm = site.ResourceManager;
            // If the master's file manager does not exist yet, one is created on a set local
            // working folder and its file-URL form.
            if (rm.FileManager == null)
                rm.GetFileManager("c:\\work\\asp\\", "file://c://work//asp//");
            lock (SiteCache.SyncRoot)
            {
                SiteCache[siteName.ToLower()] = site;
            }
            return site;
        }

        //==============================================================
        // PUBLIC API : Register
        //==============================================================
        public void RegisterExternalForm(Form form)
        {
            ExternalForm = form;
        }

        public Form ExternalForm { get; private set; }
        public bool IsDesignMode { get; set; }
        /// <summary>
        /// Static shortcuts such as this one go through Server, so reading them creates the
        /// singleton if it does not exist yet.
        /// </summary>
        public static bool IsDesignModeS => Server.IsDesignMode;

        public bool NoEncode { get; set; }
        public static bool NoEncodeS => Server.NoEncode;
        /// <summary>
        /// Defaults to MultiSite. InitGlobalSite switches it to NoSite, and the write-only
        /// ServerMode setter can set any mode. Only InitSite reads it.
        /// </summary>
        ValdazaServerModeEnum _serverMode = ValdazaServerModeEnum.MultiSite;

        public ValdazaServerModeEnum ServerMode
        {
            set { _serverMode = value; }
        }

        /// <summary>
        /// Registers a master with the prefix-directory option on.
        /// </summary>
        public void Register(string localBase, string urlBase, string mainFile, string masterKey, MasterEventCB cb)
        {
            Register(localBase, urlBase, mainFile, masterKey, cb, true);
        }

        /// <summary>
        /// Records a master's base paths, main file and event callback, then loads the master
        /// through GetResourceManager. A null local base, URL base or main file throws before
        /// anything is stored. A second Register for a key that is already known is logged and
        /// ignored, and the first paths are kept. Registration must come before any other
        /// GetResourceManager call for the key, because loading runs only when that manager is
        /// first created.
        /// </summary>
        public void Register(string localBase, string urlBase, string mainFile, string masterKey, MasterEventCB cb, bool usePrefixDir)
        {
            if (ValdazaEnvironment.TimingMonitor)
                UbiMonitor.GetMonitor("startup").StartTask("Register");
            UbiLog.Debug("Register : localBase = '" + localBase + "' urlBase = '" + urlBase + "' mainFile = '" + mainFile + "' usePrefixDir = '" + usePrefixDir + "'");
            try
            {
                if (localBase == null)
                    throw new UbiException(EngineLocalizedStringsBase.ERR_LOCALBASE_MISS);
                if (urlBase == null)
                    throw new UbiException(EngineLocalizedStringsBase.ERR_URLBASE_MISS);
                if (mainFile == null)
                    throw new UbiException(EngineLocalizedStringsBase.ERR_MAINFILE_NULL);
                if (!_register(masterKey, new ValdazaMasterInfo(masterKey, localBase, urlBase, mainFile, cb, usePrefixDir)))
                {
                    UbiLog.Debug("Master Already register : " + masterKey);
                    return;
                }
                // Called for its side effect: creating the manager runs _initMaster, which loads
                // and compiles the master. Outside design mode, load errors are recorded rather
                // than thrown.
                GetResourceManager(masterKey);
            }
            finally
            {
                if (ValdazaEnvironment.TimingMonitor)
                {
                    UbiMonitor.GetMonitor("startup").EndTask("Register");
                    UbiMonitor.GetMonitor("startup").DumpPerf();
                    UbiMonitor.Monitor.DumpPerf();
                }
            }
        }

        //==============================================================
        // MASTER MANAGEMENT
        //==============================================================
        public ValdazaResourceManager GetResourceManager(string masterKey)
        {
            // Returns the single resource manager for a master key, creating it on first request.
            // Only the creating thread calls _initMaster, and it does so outside the table lock
            // while holding the manager's own lock, so lookups of other masters are not held up by
            // a long load. A thread that finds the manager already in the table returns it without
            // taking that lock.
            ValdazaResourceManager rm = null;
            bool doInit = false;
            lock (_resourceManagers.SyncRoot)
            {
                rm = (ValdazaResourceManager)_resourceManagers[masterKey];
                if (rm == null)
                {
                    rm = new ValdazaResourceManager(this, masterKey);
                    _resourceManagers[masterKey] = rm;
                    doInit = true;
                }
            }

            if (doInit)
            {
                // perform an operation specialy to manage deadlock 
                // produce on iis 6 :
                //   -->iis6 a different thread, id will not necessarly give the same 
                //          operations.
                //   -->2 thread are competing for resource managers.
                lock (rm.Lock)
                {
                    _initMaster(rm);
                }
            }

            return rm;
        }

        //--------------------------------------------------
        // MASTER 
        //--------------------------------------------------
        public void _initMaster(ValdazaResourceManager rm)
        {
            // Loads and compiles a master. It reads the registration, prepares the file manager,
            // loads the main file as the "_global" site, then compiles with the master-wide
            // compile context. Any failure is logged and recorded as the master's "_global" error,
            // and only design mode rethrows it.
            var masterKey = rm.MasterKey;
            try
            {
                ValdazaMasterInfo info = null;
                lock (_registrationLock)
                {
                    info = (ValdazaMasterInfo)RegisteredMasters[masterKey];
                }

                // Outside design mode, an error already recorded for the master stops loading here
                // until something clears it.
                if (!IsDesignMode && _getException(masterKey, "_global") != null)
                {
                    return;
                }

                // With no registration for the key, the manager stays empty. This method runs only
                // when the manager is created, so a later Register will not load it unless
                // CleanMaster or a full clean removes the manager first.
                if (info == null)
                {
                    return;
                }

                string mainFile = info.MainFile;
                string localBase = info.LocalBase;
                string urlBase = info.UrlBase;
                bool usePrefixDir = info.UsePrefixDir;
                //------------------------
                rm.MainFile = mainFile;

                // An existing file manager is kept; only a missing one is created from the
                // registered bases.
                if (rm.FileManager == null)
                    rm.GetFileManager(localBase, urlBase, usePrefixDir);

                // EndInit runs after the main file and file manager are set, and before any
                // resource is loaded.
                rm.EndInit();

                DisplayValdazaStateLn("");
                DisplayValdazaStateLn("========================================================");
                DisplayValdazaStateLn("Loading : " + masterKey);
                DisplayValdazaStateLn("========================================================");
                DisplayValdazaStateLn("Loading : " + masterKey);

                if (ValdazaEnvironment.TimingMonitor)
                    UbiMonitor.GetMonitor("startup").StartTask("loadResources");
                try
                {
                    try
                    {
                        // The main file is loaded as the "_global" site. A UbiException is
                        // rewrapped with the bases, the key and the file name. Other exception
                        // types reach the outer catch unchanged.
                        rm.LoadResourceFile(mainFile, "_global", true);
                        rm.EndMasterInit();
                    }
                    catch (UbiException ex)
                    {
                        throw new UbiException(ex,
                                               "error registering master : localBase(" + localBase + ") masterKey(" + masterKey + ") mainFile(" + mainFile + ")");
                    }
                }
                finally
                {
                    if (ValdazaEnvironment.TimingMonitor)
                        UbiMonitor.GetMonitor("startup").EndTask("loadResources");
                }

                DisplayValdazaStateLn("");
                DisplayValdazaStateLn("=====================================================================================");
                DisplayValdazaStateLn("Update the RM State");
                DisplayValdazaStateLn("=====================================================================================");
                DisplayValdazaStateLn("");
                DisplayValdazaStateLn("Update the RM State");

                // Fetching the master-wide context creates it on first use. That also runs Init on
                // every registered compile-context extender and registers domains through the
                // master callback.
                var progCompileContext = GetProgCompileContext(masterKey, null);
                if (ValdazaEnvironment.TimingMonitor)
                    UbiMonitor.GetMonitor("startup").StartTask("postLoad");
                try
                {
                    rm.Compile(progCompileContext, true);
                }
                finally
                {
                    if (ValdazaEnvironment.TimingMonitor)
                        UbiMonitor.GetMonitor("startup").EndTask("postLoad");
                }
                // Trims the process working set after the master has loaded.
                UbiMemory.TrimWorkingSet();

            }
            catch (Exception ex)
            {
                UbiLog.Exception(ex);
                UbiException ubiex =
                        new UbiException(ex,
                                         "an error occured during master registration for :" + masterKey);
                // This error is stored only if no error is already recorded for the master; see
                // _setException.
                _setException(masterKey, "_global", ubiex);
                if (IsDesignMode)
                    throw ubiex;
            }

        }

        // -------------------------------------------------------------
        // ProcessMailRequest
        // -------------------------------------------------------------
        public void ProcessMailRequest(
                string mailFrom, string mailTo, string pageName)
        {
            // Sends the given page, or the current page when pageName is null, with no cc, icc or
            // subject and with the "html" device.
            ProcessMailRequest(mailFrom, mailTo, null, null, null, pageName, "html");
        }

        /// <summary>
        /// Same as the short form, but renders with the given device.
        /// </summary>
        public void ProcessMailRequest(string mailFrom, string mailTo,
                                       string pageName, string device)
        {
            ProcessMailRequest(mailFrom, mailTo, null, null, null, pageName, device);
        }

        /// <summary>
        /// Adds cc, icc and subject, and renders with the "html" device.
        /// </summary>
        public void ProcessMailRequest(string mailFrom, string mailTo,
                                       string mailCc, string mailIcc,
                                       string mailSubject, string pageName)
        {
            ProcessMailRequest(mailFrom, mailTo, mailCc, mailIcc, mailSubject, pageName, "html");
        }

        /// <summary>
        /// send a mail from the current context (site).
        /// </summary>
        /// <param name="mailFrom"></param>
        /// <param name="mailTo"></param>
        /// <param name="mailCc"></param>
        /// <param name="mailIcc"></param>
        /// <param name="mailSubject"></param>
        /// <param name="pageName"></param>
        /// <param name="device"></param>
        public void ProcessMailRequest(string mailFrom, string mailTo, string mailCc, string mailIcc, string mailSubject, string pageName, string device)
        {
            // The mail is rendered from within the current request. CurrentSession must be set for
            // this thread, as ProcessValdazaRequest does around session.ProcessRequest, or be the
            // design session in design mode. With no current session the next line throws.
            ValdazaSession session = CurrentSession;
            ValdazaSite site = session.Site;

            ValdazaMailConnector httpCx = null;
            string errorSubject = "";
            // MailFrom collects one text per invalid address and is separate from the mailFrom
            // parameter. errorSubject holds a single failure line, which each later failure sets
            // again rather than adds to.
            string MailFrom = "";
            string errorMessage = "";

            try
            {
                // If building the connector fails, for example on a bad from or to address,
                // rendering is skipped completely and only the error texts below are produced.
                httpCx = new ValdazaMailConnector(mailFrom, mailTo, session);
            }
            catch (Exception)
            {
                UbiLog.Warning("INVALID_EMAIL", CoreStrings.ValdazaCoreStringsBase.InvalidEmail + "(from/to):" + mailFrom + "/" + mailTo + "/" + site.SiteName);
                errorSubject = CoreStrings.ValdazaCoreStringsBase.EmailFail + ".\n";
                MailFrom = MailFrom
                    + CoreStrings.ValdazaCoreStringsBase.InvalidEmail
                    + " : " + CoreStrings.ValdazaCoreStringsBase.From
                    + "/" + CoreStrings.ValdazaCoreStringsBase.To + "=" + mailFrom + "/" + mailTo + ".\n";
            }

            if (httpCx != null)
            {
                httpCx.Device = device;
                try
                {
                    // Bad cc or icc addresses are logged and noted, but they do not stop the send.
                    httpCx.SetCc(mailCc);
                }
                catch (Exception)
                {
                    UbiLog.Warning("INVALID_EMAIL", CoreStrings.ValdazaCoreStringsBase.InvalidEmail + "(cc):" + mailCc + "/" + site.SiteName);
                    errorSubject = CoreStrings.ValdazaCoreStringsBase.EmailFail + ".\n";
                    MailFrom = MailFrom
                        + CoreStrings.ValdazaCoreStringsBase.InvalidEmail
                        + " : " + CoreStrings.ValdazaCoreStringsBase.Cc
                        + "/" + mailCc + ".\n";
                }
                try
                {
                    httpCx.SetIcc(mailIcc);
                }
                catch (Exception)
                {
                    UbiLog.Warning("INVALID_EMAIL", CoreStrings.ValdazaCoreStringsBase.InvalidEmail + "(icc):" + mailIcc + "/" + site.SiteName);
                    errorSubject = CoreStrings.ValdazaCoreStringsBase.EmailFail + ".\n";
                    MailFrom = MailFrom
                        + CoreStrings.ValdazaCoreStringsBase.InvalidEmail
                        + " : " + CoreStrings.ValdazaCoreStringsBase.ICc
                        + "/" + mailIcc + ".\n";
                }
                // set the subject before process request
                // because it may change the session
                httpCx.SetSubject(mailSubject);
                if (pageName == null)
                {
                    pageName = session.CurrentPageName;
                }
                try
                {
                    // PushContext and PopContext bracket the page change, so the page property set
                    // for the mail is undone when the mail render ends, even if it throws. The
                    // connector is closed in the same finally.
                    session.PushContext();
                    session.SetProperties("Page", pageName);
                    // Goes through ProcessValdazaRequest, which accepts a mail connector even
                    // while this session's rendering lock is held, and which leaves the thread's
                    // current session in place afterwards.
                    ProcessValdazaRequest(httpCx, site.SiteName, site.MasterKey);
                }
                finally
                {
                    session.PopContext();
                    httpCx.Close();
                }
            }

            if (!String.IsNullOrEmpty(MailFrom))
                errorMessage += MailFrom;

            // A null or empty recipient adds a no-recipient line to the report, but not to
            // session.ErrorMessage.
            if (String.IsNullOrEmpty(mailTo))
                errorMessage = errorMessage + CoreStrings.ValdazaCoreStringsBase.NoRecipient + "\n";

            // The error report is mailed back to the sender only when mailFrom is a valid address.
            // Example: a bad cc and an empty To with a valid sender produce a message holding the
            // cc line and the no-recipient line, sent to that sender.
            if (!String.IsNullOrEmpty(errorMessage) && UbiString.IsValidEmail(mailFrom))
            {
                _sendErrorMessage(mailSubject + errorSubject, errorMessage, mailFrom);
                string siteName = "";
                if (session.Site != null)
                    siteName = session.Site.SiteName;
                UbiLog.Warning("SEND_EMAIL_ERROR", errorMessage + " - mailFrom-To:" + mailFrom + " ValdazaServer.ProcessMailRequest() - sitename:" + siteName);
            }

            // Overwritten on every call, and empty when no address failed, so callers can read the
            // outcome after each send.
            session.ErrorMessage = errorSubject + MailFrom;
        }

        /// <summary>
        /// Sends the report with the same address as sender and recipient. A send failure is logged
        /// with its subject and body and is never thrown, so a broken mail setup does not abort the
        /// request that reported the error.
        /// </summary>
        private void _sendErrorMessage(string subject, string body, string to)
        {
            try
            {
                var email = new UbiMailMessage();
                email.Subject = subject;
                email.Body = body;
                email.From = to;
                email.To = to;
                UbiMailSender.SendS(email, true);
            }
            catch (Exception ex)
            {
                UbiLog.Exception(ex);
                UbiLog.Error(
                    "_sendErrorMessage",
                    "_sendErrorMessage Subject " +
                    subject + " From " + to + " to "
                    + to);
                UbiLog.Error(
                    "_sendErrorMessage",
                    "_sendErrorMessage body "
                    + body);
            }
        }



        /// <summary>
        /// Process Request
        /// </summary>
        /// <exception cref="UbiException">
        /// can throw a ubi exception so one must surround it by a try catch...
        /// </exception>        
        public void ProcessValdazaRequest(
                ValdazaConnector httpCx, string siteName, string masterKey)
        {
            // Serves one request end to end. Outside design mode, any exception from loading,
            // session lookup or rendering ends in the catch below. That catch writes an error
            // report, then flushes and closes the connector. The performance monitor's process
            // entry is always left in the finally.
            ValdazaSite valdazaSite = null;
            ValdazaSession session = null;

            try
            {
                UbiValdazaPerfMonitor.EnterProcess(
                        UbiValdazaPerfMonitor.ProcessId.RenderProcess, siteName);
                DateTime startTime = DateTime.Now;
                // Getting the manager first makes sure the master is loaded. When a master error
                // is recorded, no site is built and valdazaSite stays null.
                ValdazaResourceManager rm = GetResourceManager(masterKey);
                //----------------------------------------
                // on vas verifier que masterKey a bien ete chergee et le site
                // aussi si ca a pas fonctionne a la fin de InitSite, on 
                // met un exception dans masterKey
                //----------------------------------------
                if (_getException(masterKey, "_global") == null)
                    valdazaSite = InitSite(masterKey, siteName);

                if (ValdazaEnvironment.TimingMonitor)
                {
                    UbiMonitor.GetMonitor("processRequest").ResetMonitor();
                    UbiMonitor.Monitor.ResetMonitor();
                    UbiMonitor.GetMonitor("processRequest").StartMonitorSection("processServerRequest", false);
                    UbiMonitor.GetMonitor("processRequest").StartTask("processServerRequest");
                }
                try
                {
                    // initialize device...
                    string userAgent = null;

                    userAgent = httpCx.UserAgent;

                    // Without a site (after a master error), the local path falls back to the
                    // master's upload folder under the "main" registered path.
                    if (valdazaSite != null)
                        httpCx.LocalSitePath = valdazaSite.LocalPath;
                    else
                        httpCx.LocalSitePath =
                                                rm.FileManager.GetRegisterLocalPath("main") + "\\Upload\\_valdaza_" + masterKey;

                    if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                        UbiLog.DataLog("VALDAZA", "ProcessValdazaRequest::GetSession");

                    //========================
                    // Get Session
                    //=======================
                    if (valdazaSite != null)
                        session = GetSession(httpCx);

                    //========================
                    // Check if site has been
                    // reload outside this echange
                    // and reload the site if
                    // it's the case
                    //=======================
                    if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                        UbiLog.DataLog("VALDAZA", "ProcessValdazaRequest::CheckReload");
                    // Runs even without a site or session; the check is then made at master level.
                    CheckReload(rm, valdazaSite, session, masterKey);

                    if (httpCx is ValdazaInternalHttpConnector && session != null)
                        session.CleanDirtyFile();

                    // With no exception passed, _handleException only looks for recorded master or
                    // site errors. False means an error page has been written and rendering is
                    // skipped. True means render, possibly with a site error stored in
                    // session.Message.
                    if (_handleException(null, httpCx, masterKey, valdazaSite, session, false))
                    {
                        if (userAgent != null)
                            session.LoadDeviceCaps(userAgent);

                        // Devices the engine does not support get the browser-not-supported page
                        // instead of a render.
                        if (session.DeviceCapabilities.IsSupportEngine())
                        {
                            // Publishes the session for this thread; CurrentSession and
                            // ProcessMailRequest read it during rendering.
                            Session = session;
                            try
                            {
                                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                                    UbiLog.DataLog("VALDAZA", "ProcessValdazaRequest::ProcessRequestBegin");
                                // Normal requests on a session are serialized by its rendering
                                // lock. While a render holds that lock, a mail connector is let
                                // through without taking it, since such a mail is sent from inside
                                // that render on the same session. Any other request gets the
                                // not-available page instead of waiting.
                                if (!session.RenderingLock.IsAcquired)
                                {
                                    lock (session.RenderingLock)
                                    {
                                        session.ProcessRequest(httpCx);
                                    }
                                }
                                else if (httpCx is ValdazaMailConnector)
                                {
                                    session.ProcessRequest(httpCx);
                                }
                                else
                                {
                                    string str = CoreStrings.ValdazaCoreStringsBase.NotAvaible;
                                    httpCx.Write(MkError(str, str, httpCx));
                                }

                                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                                    UbiLog.DataLog("VALDAZA", "ProcessValdazaRequest::ProcessRequestEnd");
                            }
                            finally
                            {
                                // After a mail render the thread's session entry is kept, because
                                // the page render that sent the mail is still running on this
                                // thread and needs CurrentSession.
                                if (!(httpCx is ValdazaMailConnector))
                                    RemoveSession();
                            }
                        }
                        else
                        {
                            string str = CoreStrings.ValdazaCoreStringsBase.BrowserNotSupport;
                            httpCx.Write(MkError(str, str, httpCx));
                        }
                    }
                }
                finally
                {
                    if (ValdazaEnvironment.TimingMonitor)
                    {
                        UbiMonitor.GetMonitor("processRequest").EndTask("processServerRequest");
                        UbiMonitor.GetMonitor("processRequest").StopMonitorSection("processServerRequest");
                    }
                }
                if (ValdazaEnvironment.TimingMonitor)
                {
                    UbiMonitor.GetMonitor("processRequest").DumpPerf();
                    UbiMonitor.GetMonitor("startup").DumpPerf();
                    UbiMonitor.Monitor.DumpPerf();
                }

                // Flush and Close run here only on the normal path; the catch does the same for
                // failures.
                httpCx.Flush();
                httpCx.Close();

                // The elapsed wall-clock time includes flushing. For example, a start at 10.000 s
                // and an end at 10.250 s adds 250 ms to the session's page-request counter when
                // counters exist.
                TimeSpan span = DateTime.Now - startTime;
                long msec = (long)span.TotalMilliseconds;
                if (session != null)
                {
                    ValdazaCounter valdazaCounter = session.Counters;
                    if (valdazaCounter != null)
                        valdazaCounter.AddPageRequest(msec);
                }
            }
            catch (Exception ex)
            {
                // forceExceptionOut is true here, so a site error stored on the session is also
                // written as an HTML page. In design mode this call throws instead.
                _handleException(ex, httpCx, masterKey, valdazaSite, session, true);
                httpCx.Flush();
                httpCx.Close();
            }
            finally
            {
                UbiValdazaPerfMonitor.LeaveProcess(
                        UbiValdazaPerfMonitor.ProcessId.RenderProcess, siteName);
            }

        }

        /// <summary>
        /// Edit-time variant with no master loading, site building or reload check, and no
        /// device-support or rendering-lock test. It returns silently without a site, or without a
        /// session in design mode. Outside design mode GetSession throws when the session cannot be
        /// found.
        /// </summary>
        public void ProcessValdazaEditRequest(ValdazaConnector httpCx, ValdazaSite valdazaSite)
        {
            if (ValdazaEnvironment.TimingMonitor)
            {
                UbiMonitor.GetMonitor("processRequest").ResetMonitor();
                UbiMonitor.Monitor.ResetMonitor();
                UbiMonitor.GetMonitor("processRequest").StartMonitorSection("processServerRequest", false);
                UbiMonitor.GetMonitor("processRequest").StartTask("processServerRequest");
            }
            try
            {
                if (valdazaSite == null)
                    return;
                string userAgent = httpCx.UserAgent;
                string masterKey = valdazaSite.MasterKey;
                ValdazaSession session = GetSession(httpCx);
                if (session == null)
                    return;

                if (_handleException(null, httpCx, masterKey, valdazaSite, session, false))
                {
                    if (userAgent != null)
                        session.LoadDeviceCaps(userAgent);

                    Session = session;
                    try
                    {
                        session.ProcessRequest(httpCx);
                    }
                    finally
                    {
                        RemoveSession();
                    }
                }
            }
            finally
            {
                if (ValdazaEnvironment.TimingMonitor)
                {
                    UbiMonitor.GetMonitor("processRequest").EndTask("processServerRequest");
                    UbiMonitor.GetMonitor("processRequest").StopMonitorSection("processServerRequest");
                }
            }
            if (ValdazaEnvironment.TimingMonitor)
            {
                UbiMonitor.GetMonitor("processRequest").DumpPerf();
                UbiMonitor.GetMonitor("startup").DumpPerf();
                UbiMonitor.Monitor.DumpPerf();
            }
        }

        //==============================================================
        // CHECK RELOAD
        //==============================================================
        public delegate void CheckReloadDelegate(bool hasReload, object[] parameters);

        /// <summary>
        /// Checks for a reload with post-load bypass allowed and no callback.
        /// </summary>
        public void CheckReload(ValdazaResourceManager rm, ValdazaSite valdazaSite, ValdazaSession session, string masterKey)
        {
            CheckReload(rm, valdazaSite, session, masterKey, true, null, null);
        }

        /// <summary>
        /// Brings a master or a site up to date with its files. With no site it works at master
        /// level, using the "_global" compile context and the manager's lock. With a site it uses
        /// the site's context and site lock, so it waits for a site that InitSite is still
        /// building.
        /// </summary>
        public void CheckReload(ValdazaResourceManager rm, ValdazaSite valdazaSite, ValdazaSession session,
                                string masterKey, bool mayBypassPostload, CheckReloadDelegate ckDelegate, object[] parameters)
        {
            ProgCompileContext ctx = null;
            string siteName = null;
            UbiLock lck = null;
            if (valdazaSite == null)
            {
                ctx = GetProgCompileContext(masterKey, null);
                lck = rm.Lock;
                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                    UbiLog.DataLog("VALDAZA", "ValdazaServer::CheckReload for master");
            }
            else
            {
                ctx = valdazaSite.ProgCompileContext;
                siteName = valdazaSite.SiteName;
                lck = valdazaSite.SiteLock;
                if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                    UbiLog.DataLog("VALDAZA", "ValdazaServer::CheckReload for site: " + valdazaSite.SiteName);
            }
            lock (lck)
            {
                try
                {
                    // The caller's delegate and parameters travel to _checkStateDelegate packed as
                    // a two-element array, {ckDelegate, parameters}.
                    rm.CheckState(valdazaSite, siteName,
                                  session, masterKey, ctx, mayBypassPostload, _checkStateDelegate, new object[]
                                                                                                             {
                                                                                                                     ckDelegate, parameters
                                                                                                             });
                }
                catch (Exception ex)
                {
                    // An exception from CheckState goes through the same delegate as a normal
                    // outcome, with reloadDone false. The error is therefore recorded and the
                    // caller's delegate still runs.
                    _checkStateDelegate(siteName, session, masterKey, false, ex,
                                        new object[]{ckDelegate, parameters});
                }
            }

        }

        /// <summary>
        /// Called by the resource manager after a check, or called directly with an exception. It
        /// first unpacks {callerDelegate, callerParameters}. It then either records the error, or,
        /// after a reload, clears errors and notifies.
        /// </summary>
        void _checkStateDelegate(string siteName, ValdazaSession session, string masterKey, bool reloadDone, Exception ex,
                                object[] parameters)
        {
            if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                UbiLog.DataLog("VALDAZA", "ValdazaServer::_checkStateDelegate : " + siteName);
            //--------------
            // unzip parameters...
            //--------------
            CheckReloadDelegate ckDelegate = null;
            if (parameters != null)
            {
                ckDelegate = (CheckReloadDelegate)parameters[0];
                parameters = (object[])parameters[1];
            }
            //--------------
            // exception.
            //--------------
            if (ex != null)
            {
                UbiLog.Exception(ex);
                if (siteName != null)
                {
                    // Existing entries are cleared first because _setException never overwrites;
                    // without that the new error would be dropped. A site failure also clears the
                    // master error, so the error reported afterwards is the site's.
                    _clearException(masterKey, siteName);
                    _clearException(masterKey, "_global");
                    _setException(masterKey, siteName, new UbiException(ex,
                        EngineLocalizedStringsBase.ERR_SITE_RECOMPILATION + " : " + siteName));
                }
                else
                {
                    _clearException(masterKey, "_global");
                    _setException(masterKey, "_global", new UbiException(ex,
                        EngineLocalizedStringsBase.ERR_MASTER_RECOMPILATION + " : " + masterKey));
                }
                // The caller learns of the failure as hasReload false, which is the same value it
                // gets for nothing reloaded.
                if (ckDelegate != null)
                    ckDelegate(false, parameters);
                return;
            }
            //--------------
            // reload is done, notify cache...
            //--------------
            if (reloadDone && Notifier != null)
                Notifier.NotifyChange(null);

            if (IsDesignMode && reloadDone && session != null)
                session.Invalidate();

            // Errors are cleared only when a reload actually happened. A check that finds nothing
            // to reload leaves an earlier error in place.
            if (reloadDone)
            {
                _clearException(masterKey, "_global");
                if (siteName != null)
                    _clearException(masterKey, siteName);
            }
            if (ckDelegate != null)
                ckDelegate(reloadDone, parameters);
        }

        //-------------------------------
        private void _removeSiteSessions(ValdazaSite site)
        {
            // Keys are collected first and removed after the table lock is released. This keeps
            // the table unchanged during enumeration, and lets each RemoveSession run the
            // end-of-session event and clean-up for its own session.
            UbiArrayList sessionsToRemove = new UbiArrayList();
            lock (SessionCache.SyncRoot)
            {
                foreach (string sessionKey in SessionCache.Keys)
                {
                    var valdazaSession = (ValdazaSession)SessionCache[sessionKey];
                    if (valdazaSession.Site == site)
                    {
                        sessionsToRemove.Add(sessionKey);
                    }
                }
            }

            for (int i = 0; i < sessionsToRemove.Count; ++i)
            {
                RemoveSession((string)sessionsToRemove[i]);
            }
        }

        /// <summary>
        /// Unlike RemoveSession, this cleans the sessions in place and empties the table. It fires
        /// no EndSession events, removes no counters and leaves the per-site session counts
        /// unchanged.
        /// </summary>
        private void _cleanAllSessions()
        {
            lock (SessionCache.SyncRoot)
            {
                foreach (ValdazaSession session in SessionCache.Values)
                {
                    session.Clean();
                }
                SessionCache.Clear();
            }
        }

        /// <summary>
        /// Drops every entry without calling Clean on the sessions.
        /// </summary>
        public void ClearSessionCache()
        {
            lock (SessionCache.SyncRoot)
            {
                SessionCache.Clear();
            }
        }

        /// <summary>
        /// Three-way answer for session authorization: 1 allows, 0 means never allowed (MaxSessions
        /// is 0), and -1 means the limit is reached. Example: with MaxSessions 2 and two authorized
        /// sessions cached, the scan returns -1 on the second; with only one cached it returns 1. A
        /// negative MaxSessions returns 1 without scanning.
        /// </summary>
        int _canCreateSession()
        {
            if (MaxSessions < 0)
                return 1;
            var it = SessionCache.Values.GetEnumerator();
            int nbAuthorizedSession = 0;
            if (MaxSessions == 0)
                return 0;
            while (it.MoveNext())
            {
                if (((ValdazaSession)it.Current).IsAuthorized)
                {
                    nbAuthorizedSession++;
                    if (nbAuthorizedSession >= MaxSessions)
                        return -1;
                }
            }
            return 1;
        }

        /// <summary>
        /// invalidate the site conforming to the siteName
        /// </summary>         
        public void InvalidateSite(string siteName)
        {
            // An unknown site name does nothing.
            var site = _lookupSite(siteName);
            InvalidateSite(site);
        }

        /// <summary>
        /// invalidate the site conforming to the siteName
        /// </summary>         
        public void InvalidateSite(ValdazaSite site)
        {
            if (site == null)
                return;
            UbiLog.Debug("Invalidate Site for site : " + site.SiteName);
            string siteName = site.SiteName;

            // The site's recorded error is cleared first, so a rebuilt site starts without it.
            _clearException(site.MasterKey, siteName);

            // Taken under the site lock, so this waits for any InitSite or CheckReload running on
            // the site. Sessions go first, then the compile contexts of the site and its sessions,
            // then the site's resources and files. The table entry is removed last, after the lock
            // is released.
            lock (site.SiteLock)
            {
                // first we remove all session
                // associated to this site
                // from session manager
                // and execute destroy event of
                // session.
                _removeSiteSessions(site);
                var resourceManager = site.ResourceManager;

                // Removes the site context and any session contexts together, since all their keys
                // contain "#siteName#".
                _cleanProgCompileContextForSite(siteName);
                var fileManager = resourceManager.FileManager;

                resourceManager.RemoveResourceForSite(siteName);
                if (fileManager != null)
                    fileManager.RemoveFileForSite(siteName);
            }
            _removeSite(siteName);
        }

        /// <summary>
        /// Cleans and drops every site without removing their sessions, resources or compile
        /// contexts; _cleanAll handles those in separate steps.
        /// </summary>
        private void _cleanAllSite()
        {
            lock (SiteCache.SyncRoot)
            {
                var it = SiteCache.Values.GetEnumerator();
                while (it.MoveNext())
                {
                    ((ValdazaSite)it.Current).Clean();
                }
                SiteCache.Clear();
            }
            // The in-memory site count is reported as zero once the table is empty.
            UbiValdazaPerfMonitor.SetSiteInMemoryCount(0);
        }

        //---------------------------------------------
        private void _cleanAllProgCompileContext()
        {
            lock (_progCompileContextCache.SyncRoot)
            {
                var it = _progCompileContextCache.Values.GetEnumerator();
                while (it.MoveNext())
                {
                    ((ProgCompileContext)it.Current).Clean();
                }
                _progCompileContextCache.Clear();
            }
        }

        private void _cleanProgCompileContextForSite(string siteName)
        {
            lock (_progCompileContextCache.SyncRoot)
            {
                // Matches the "#name#" part anywhere in the key, for every master. For site shop
                // this removes "m1#shop#" and "m1#shop#abc_shop" but not "m1#shopx#". Each entry
                // is cleaned before it is removed.
                string SiteNameKeyPart = "#" + siteName + "#";
                UbiArrayList keysToRemove = new UbiArrayList();
                var it = _progCompileContextCache.Keys.GetEnumerator();
                while (it.MoveNext())
                {
                    string key = (string)it.Current;
                    if (key.IndexOf(SiteNameKeyPart) >= 0)
                    {
                        keysToRemove.Add(key);
                    }
                }
                for (int i = 0; i < keysToRemove.Count; ++i)
                {
                    string keyToRemove = (string)keysToRemove[i];
                    ((ProgCompileContext)_progCompileContextCache[keyToRemove]).Clean();
                    _progCompileContextCache.Remove(keyToRemove);
                }
            }
        }

        private void _cleanProgCompileContextForMaster(string masterKey)
        {
            lock (_progCompileContextCache.SyncRoot)
            {
                UbiArrayList keysToRemove = new UbiArrayList();
                var it = _progCompileContextCache.Keys.GetEnumerator();
                while (it.MoveNext())
                {
                    string key = (string)it.Current;
                    // The trailing # keeps master "m1" from matching the keys of master "m10".
                    if (key.StartsWith(masterKey + "#"))
                    {
                        keysToRemove.Add(key);
                    }
                }
                for (int i = 0; i < keysToRemove.Count; ++i)
                {
                    string keyToRemove = (string)keysToRemove[i];
                    ((ProgCompileContext)_progCompileContextCache[keyToRemove]).Clean();
                    _progCompileContextCache.Remove(keyToRemove);
                }
            }
        }

        //---------------------------------------------
        public bool FullMasterOverload
        {
            // Design mode always reports true; the stored flag only applies otherwise.
            get
            {
                if (IsDesignMode)
                    return true;
                return _fullMasterOverload;
            }

            set
            {
                _fullMasterOverload = value;
            }
        }

        /// <summary>
        /// Starts from the environment setting. The FMO debug module flips this field directly.
        /// </summary>
        private bool _fullMasterOverload = ValdazaEnvironment.FullMasterOverload;
        public static bool FullMasterOverloadS { get => Server.FullMasterOverload; set => Server.FullMasterOverload = value; }

        public void CleanMaster(string masterKey)
        {
            _cleanMaster(masterKey, true);
        }

        /// <summary>
        /// Tears down one master. It invalidates each cached site of that master, cleans its
        /// resource manager and optionally drops it, then removes all its compile contexts. The
        /// registration stays, so after removal the next GetResourceManager call loads the master
        /// again.
        /// </summary>
        private void _cleanMaster(string masterKey, bool shouldRemove)
        {
            lock (_registrationLock)
            {
                lock (SiteCache.SyncRoot)
                {
                    var it = SiteCache.Values.GetEnumerator();
                    UbiArrayList toBeRemoved = new UbiArrayList();
                    while (it.MoveNext())
                    {
                        var item = (ValdazaSite)it.Current;
                        if (item.MasterKey.Equals(masterKey))
                            toBeRemoved.Add(item);
                    }
                    // Sites are collected first and invalidated afterwards, because InvalidateSite
                    // removes entries from the table being enumerated.
                    for (int i = 0; i < toBeRemoved.Count; i++)
                    {
                        InvalidateSite((ValdazaSite)toBeRemoved[i]);
                    }
                }
                lock (_resourceManagers.SyncRoot)
                {
                    ((ValdazaResourceManager)_resourceManagers[masterKey]).Clean();
                    // When called from _cleanAllRessourceManager the entry is kept, since that
                    // method is enumerating the manager table and clears it at the end.
                    if (shouldRemove)
                    {
                        _resourceManagers.Remove(masterKey);
                    }
                }
                _cleanProgCompileContextForMaster(masterKey);
            }
        }

        public void CleanFileManager(string masterKey)
        {
            _cleanFileManager(masterKey, true);
        }

        /// <summary>
        /// Empties the file manager of one master's resource manager, under the manager-table lock.
        /// </summary>
        private void _cleanFileManager(string masterKey, bool shouldRemove)
        {
            lock (_resourceManagers.SyncRoot)
            {
                ((ValdazaResourceManager)_resourceManagers[masterKey]).FileManager.CleanAll();
            }
        }

        /// <summary>
        /// Each master is cleaned with shouldRemove false so the table is not changed during
        /// enumeration. The whole table is cleared once the loop ends.
        /// </summary>
        private void _cleanAllRessourceManager()
        {
            lock (_registrationLock)
            {
                var it = _resourceManagers.Keys.GetEnumerator();
                while (it.MoveNext())
                {
                    string key = (string)it.Current;
                    _cleanMaster(key, false);
                }
                _resourceManagers.Clear();
            }
        }

        public void CleanAll()
        {
            _cleanAll(true);
        }

        /// <summary>
        /// Full teardown in dependency order: sessions, sites, compile contexts, resource managers,
        /// optionally master registrations, then the thread-session map, recorded errors and the
        /// current evaluation context. ReloadServer keeps the registrations, so the next
        /// GetResourceManager call reloads each master from its stored info. CleanAll drops them,
        /// so masters stay unknown until Register is called again.
        /// </summary>
        public void _cleanAll(bool shouldRemoveMasterRegistration)
        {
            lock (_registrationLock)
            {
                _cleanAllSessions();
                _cleanAllSite();
                _cleanAllProgCompileContext();
                _cleanAllRessourceManager();
                if (shouldRemoveMasterRegistration)
                {
                    RegisteredMasters.Clear();
                }
                _threadSession.Clear();
                _exceptionCache.Clear();
                ProgEvalContext pec = ProgEvalContext.Ctx;
                if (pec != null)
                    pec.Clean();
            }
        }

        public void ReloadServer()
        {
            _cleanAll(false);
        }

        /// <summary>
        /// Decides whether a request may render. The error used is the master's recorded error
        /// first, then the site's recorded error, then the passed exception. Design mode rethrows
        /// whichever applies. Otherwise, with a site and a session, the report text goes into
        /// session.Message and true is returned so the page still renders; HTML is also written
        /// when forced. Any other error writes an HTML report and returns false. With no error at
        /// all it returns true.
        /// </summary>
        private bool _handleException(Exception ex,
                                    ValdazaConnector req,
                                    string masterKey,
                                    ValdazaSite site,
                                    ValdazaSession session,
                                    bool forceExceptionOut)
        {
            Exception exReport = null;
            bool isSiteEx = false;  // true if the exception is site defined.

            if (masterKey != null)
                exReport = _getException(masterKey, "_global");
            if (site != null && exReport == null)
            {
                // isSiteEx is set whenever a site is given and no master error exists. So with a
                // site and a session, even the passed exception takes the session-message path.
                isSiteEx = true;
                exReport = _getException(masterKey, site.SiteName);
            }
            if (exReport == null)
                exReport = ex;

            if (exReport != null)
            {
                UbiLog.Exception(exReport);
                if (IsDesignMode)
                    throw new UbiException(exReport, "error while rendering");
                else
                {
                    if (isSiteEx && session != null)
                    {
                        // stuff to deliver at engine level with
                        // exception processing (master event cb.)
                        session.Message = GetException(exReport, req, false);
                        if (forceExceptionOut)
                            req.Write(GetException(exReport, req, true));
                        return true;
                    }
                    req.Write(GetException(exReport, req, true));
                    return false;
                }
            }
            return true;
        }

        public string GetException(Exception ex, ValdazaConnector httpCx, bool htmlMode)
        {
            // Any failure while building the report is logged and an empty string is returned, so
            // error reporting itself never throws.
            try
            {
                if (htmlMode)
                {
                    return MkError(
                            UbiException.GetMessage(ex),
                            GetExceptionBuffer(ex),
                            httpCx);
                }
                else
                {
                    return GetExceptionBuffer(ex);
                }
            }
            catch (Exception seriousReport)
            {
                UbiLog.Exception(seriousReport);
                return "";
            }
        }

        /// <summary>
        /// Return a string containing the
        /// string representation of the
        /// exception.
        /// </summary>
        public static string GetExceptionBuffer(Exception ex)
        {
            // Debug builds show the full message with each " [" moved to a new tab-indented line,
            // followed by the full stack trace; other builds use the exception's ToString text.
            // Example: "a [b] [c]" becomes "a\n\t[b]\n\t[c]".
            StringBuilder buff = new StringBuilder(2000);
            if (UbiCore.IsDebug)
            {
                buff.Append("EXCEPTION: " +
                            UbiString.Replace(
                                    UbiException.GetFullMessage(ex),
                                    " [", "\n\t[") + "\n");
                buff.Append("\n*** TRACEBACK ***\n");
                buff.Append(UbiException.GetFullStackTrace(ex) + "\n");
            }
            else
            {
                buff.Append(ex);
            }

            return buff.ToString();

        }

        /// <summary>
        /// ERROR MANAGEMENT
        /// </summary>
        public string MkError(string message,
                               string error,
                               ValdazaConnector httpCx)
        {
            // The "text" device gets the single line "ValdazaErrorReport:Message: m;Error:e". Any
            // other or null device gets an HTML page, and the detailed error text is added to it,
            // in a textarea, only in debug builds.
            var device = httpCx.Device;
            string txt = "";
            if (device != null && device.Equals("text"))
            {
                txt =
                        "ValdazaErrorReport:Message: " + message + ";Error:" + error;
            }
            else
            {
                txt = "<html>\n<head>\n" +
                        "<title>" + EngineLocalizedStringsBase.ERROR_REPORT_TITLE +
                        message + "</title>\n"
                        + "<style type=\"text/css\">\n"
                        + "\t\t.title\t\t{font-size:24; font-weight:bold;}\n"
                        + "\t\t.subtitle\t{font-size:18; background-color:#006A52; font-color:#00ffff; font-weight:bold;}\n"
                        + "\t\t.nav\t\t{background-color:#d0d0d0; }\n"
                        + "</style>\n"
                        + "</head>\n\n"
                        + "<body>\n\n"
                        + "<form name=\"error_form\">\n"
                        + "  <table width=\"100%\" height=\"140\" cellspacing=\"0\" cellspading=\"2\" border=\"0\">\n"
                        + "    <tr>\n"
                        + "      <td class=\"title\">" + EngineLocalizedStringsBase.ERROR_REPORT_TITLE +
                        "</td>\n"
                        + "    </tr>\n"
                        + "    <tr>\n"
                        + "      <td height=\"20\" class=\"subtitle\">Message</td>\n"
                        + "    </tr>\n"
                        + "    <tr>\n"
                        + "      <td height=\"50\" valign=\"top\">" +
                        message + "</td>\n"
                        + "    </tr>\n"
                        + "  </table>\n"
                        + "</form>";
                if (UbiCore.IsDebug)
                    txt +=
                            "\n<textarea rows=\"40\" cols=\"120\">" + error +
                            "\n</textarea>";

                txt += "\n\n</body>\n</html>\n";
            }
            return txt;
        }

        //==============================================================
        // SESSION MANAGEMENT
        //==============================================================
        /// <summary>
        /// Lookup a session according to its sessionKey
        /// </summary>         
        public ValdazaSession LookupSession(string sessionKey)
        {
            lock (SessionCache.SyncRoot)
            {
                return (ValdazaSession)SessionCache[sessionKey];
            }
        }

        /// <summary>
        /// Snapshot of the sessions taken under the lock. Callers such as GetVar and
        /// ResetVariableManager walk it without holding the table lock.
        /// </summary>
        private System.Collections.IEnumerator _getSessionsEnumerator()
        {
            var result = new UbiArrayList();
            lock (SessionCache.SyncRoot)
            {
                var it = SessionCache.Values.GetEnumerator();
                while (it.MoveNext())
                {
                    result.Add(it.Current);
                }
            }
            return result.GetEnumerator();
        }

        public void OnSessionStart(string sessionKey)
        {
        }

        /// <summary>
        /// Ends the engine session when the host reports that the session ended.
        /// </summary>
        public void OnSessionEnd(string sessionKey)
        {
            RemoveSession(sessionKey);
        }

        /// <summary>
        /// Only the caller that actually removes the entry under the table lock goes on to clean
        /// up. A second call for the same key finds nothing and returns, so the event and Clean run
        /// once per session. The clean-up itself runs under the session object's lock, outside the
        /// table lock, and the site's in-memory session count is decremented on removal.
        /// </summary>
        public void RemoveSession(string sessionKey)
        {
            ValdazaSession session = null;
            lock (SessionCache.SyncRoot)
            {
                session = LookupSession(sessionKey);
                if (session == null)
                    return;
                SessionCache.Remove(sessionKey);
                UbiValdazaPerfMonitor.DecrementSessionInMemoryCount(session.Site.SiteName);
            }

            // Better to have local object lock
            // deleting session outside loop
            // escape to problem of deleting session 2 time
            if (session != null)
            {
                lock (session)
                {
                    if (ValdazaEnvironment.CountersEnabled)
                        session.Counters.RemoveObject(session);
                    if (EventHandler != null)
                        EventHandler.EndSession(session.Site, session, sessionKey);
                    session.Clean();
                }
            }
        }

        /// <summary>
        /// Get a session for a new exchange...
        /// Create one if doesn't exists
        /// </summary> 
        public ValdazaSession GetNewSession(ValdazaSite site)
        {
            // Builds a key from a random number, "Int_" and the site name, for example
            // "123456Int_shop". If that key already exists, the existing session is returned.
            lock (SessionCache.SyncRoot)
            {
                return GetSession(_randGen.Next() + "Int_" + site.SiteName, site);
            }
        }

        /// <summary>
        /// Plain lookup: the site argument is not consulted and no session is created.
        /// </summary>
        public ValdazaSession GetPreviousSession(string sessionKey, ValdazaSite site)
        {
            lock (SessionCache.SyncRoot)
            {
                return (ValdazaSession)SessionCache[sessionKey];
            }
        }


        /// <summary>
        /// Get a session
        /// Create one if doesn't exists
        /// </summary> 
        public ValdazaSession GetSession(string sessionKey, ValdazaSite site)
        {
            // Finds or creates a session, then initialises it once. Creation happens under the
            // table lock. Initialisation and authorization happen under the session's own lock, so
            // a slow InitSession does not hold up other sessions.
            if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                UbiLog.DataLog("VALDAZA", "Get ValdazaSession");
            ValdazaSession session;
            lock (SessionCache.SyncRoot)
            {
                session = (ValdazaSession)SessionCache[sessionKey];

                if (session == null)
                {
                    // PreStartNewSession fires before the session object exists, and
                    // StartNewSession fires after it is initialised.
                    if (EventHandler != null)
                        EventHandler.PreStartNewSession(site, sessionKey);

                    if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull)
                        UbiLog.DataLog("VALDAZA", "Start new ValdazaSession");
                    session = new ValdazaSession(site);
                    UbiValdazaPerfMonitor.IncrementSessionInMemoryCount(site.SiteName);
                    session.Key = sessionKey;
                    SessionCache[sessionKey] = session;
                }
                else
                {
                    // A session reached with a different site is marked for re-initialisation, so
                    // below it is re-authorized and re-initialised for the new site.
                    if (session.Site != site)
                    {
                        session.IsInit = false;
                    }
                }
            }
            lock (session)
            {
                if (!session.IsInit)
                {
                    // Authorization is decided only at (re)initialisation. A refused session gets
                    // NotAuthorizedMessage for a zero cap, or OverSessionMessage when the cap is
                    // reached. An authorized session still gets NotAuthorizedMessage as its
                    // message when one is configured.
                    int canCreate = _canCreateSession();
                    if (canCreate == 0)
                    {
                        session.IsAuthorized = false;
                        session.AuthorizedMessage = NotAuthorizedMessage;
                    }
                    else if (canCreate == -1)
                    {
                        session.IsAuthorized = false;
                        session.AuthorizedMessage = OverSessionMessage;
                    }
                    else
                    {
                        if (NotAuthorizedMessage != null)
                            session.AuthorizedMessage = NotAuthorizedMessage;
                        session.IsAuthorized = true;
                    }
                    session.InitSession(site);
                    if (EventHandler != null)
                        EventHandler.StartNewSession(site, session, sessionKey);
                }
            }
            return session;
        }

        /// <summary>
        /// Get a session through a the sessionKey in the connector
        /// </summary>   
        /// <exception cref="UbiException">
        /// thrown if the session doesn't exist. The cause of this exception is an internal error, the server 
        /// is not aware of site init.
        /// </exception>
        public ValdazaSession GetSession(ValdazaConnector req)
        {
            // A missing session returns null in design mode and throws otherwise.
            ValdazaSession session = TryGetSession(req);
            if (session != null)
                return session;
            else
            {
                if (IsDesignMode)
                    return null;
                throw new UbiException(EngineLocalizedStringsBase.ERR_SGXSESSION_INT);
            }
        }

        /// <summary>
        /// Key that CurrentSession reads from the session table in design mode.
        /// </summary>
        public static string DESIGN_SESSION_ID = "DesignSession";

        /// <summary>
        /// The session key joins the connector's session key with the lower-cased site name; "abc"
        /// and "Shop" give "abc_shop". One browser session therefore has a separate engine session
        /// per site. In design mode an empty site name maps to "DesignSite". Returns null when the
        /// site is not cached, since this does not build sites.
        /// </summary>
        public ValdazaSession TryGetSession(ValdazaConnector req)
        {
            string siteName = req.SiteName;
            if (IsDesignMode && string.IsNullOrEmpty(siteName))
            {
                siteName = "DesignSite";
            }
            ValdazaSite site = GetSite(siteName);
            if (site != null)
            {
                string sessionId = req.SessionKey;
                //---
                ValdazaSession session = null;
                if (!string.IsNullOrEmpty(siteName))
                    session = GetSession(sessionId + "_" + siteName.ToLower(), site);
                else
                    session = GetSession(sessionId, site);
                return session;
            }
            else
            {
                if (IsDesignMode)
                {
                    return null;
                }
            }
            return null;
        }

        //==============================================================
        // COMPILE CONTEXT MANAGEMENT.
        //==============================================================
        //
        // All context will be present all the time. 
        //
        // => a ctx for a dynamic site will be only 
        //    strucure shared with parent
        //
        // a context is a pair <Session,CProgDefContext) for non registered site
        // a context is valid as long as the site referend by the session exist.

        public ProgCompileContext GetProgCompileContext(string masterKey, ValdazaSite site)
        {
            // Returns the master-wide context when site is null, else the site's context. The
            // master's callback registers expression domains once per context, and variables once
            // per site context, after which EndRegistration closes the site's registration.
            // Without registration info or a callback, nothing is registered.
            var context = _getProgCompileContext(masterKey, site, site == null ? "_global" : site.SiteName);

            var info = _getMasterInfo(masterKey);
            MasterEventCB cb = null;
            if (info != null)
                cb = info.EventCB;

            if (cb != null)
            {
                if (!context.IsDomainRegistered)
                {
                    cb.RegisterValdazaDomains(context.ExpressionCompiler);
                    context.IsDomainRegistered = true;
                }
                if (site != null && !context.IsVariableRegistered)
                {
                    cb.RegisterValdazaVariables(site);
                    site.EndRegistration();
                    context.IsVariableRegistered = true;
                }
            }

            return context;
        }

        private ProgCompileContext _getProgCompileContext(string masterKey, ValdazaSite site, string siteName)
        {
            lock (_progCompileContextCache.SyncRoot)
            {
                // Example keys: master m1 gives "m1#_global#", and site shop gives "m1#shop#".
                string key = masterKey + "#" + siteName + "#";
                ProgCompileContext context = (ProgCompileContext)_progCompileContextCache[key];
                if (context == null)
                {
                    // The master-wide context is built on the resource manager and passed to Init
                    // of every compile-context extender registered at that moment. Extenders
                    // registered later are not applied to it.
                    if (siteName.Equals("_global"))
                    {
                        ValdazaResourceManager rm;
                        rm = GetResourceManager(masterKey);
                        context = new ProgCompileContext(this, rm, siteName);
                        if (ValdazaEnvironment.CountersEnabled)
                            context.CounterAcc = rm.Counters;
                        context.CompileContextExtender = _compileContextExtender;
                        var it = _compileContextExtender.Values.GetEnumerator();
                        while (it.MoveNext())
                            ((ICompileContextExtender)it.Current).Init(context);
                    }
                    else
                    {
                        // A site context is made from the cached master-wide context, so that
                        // context must already exist, as it does once _initMaster has run for the
                        // master.
                        context = new ProgCompileContext((ProgCompileContext)
                                _progCompileContextCache[masterKey + "#_global#"]);
                        if (ValdazaEnvironment.CountersEnabled)
                            context.CounterAcc = site.Counters;
                        context.SiteName = siteName;
                    }

                    _progCompileContextCache[key] = context;
                }
                return context;
            }
        }

        /// <summary>
        /// Stores a session's context under "master#site#sessionKey", so the per-site and
        /// per-master clean methods find it through its key.
        /// </summary>
        public void RegisterSessionCompileContext(
                ProgCompileContext context, ValdazaSession session)
        {
            lock (_progCompileContextCache.SyncRoot)
            {
                var site = session.Site;
                string key = site.MasterKey + "#" + site.SiteName
                        + "#" + session.Key;
                _progCompileContextCache[key] = context;
            }
        }

        public void InvalidateCompileCache(string masterKey)
        {
            lock (_progCompileContextCache.SyncRoot)
            {
                var it = _progCompileContextCache.GetEnumerator();
                while (it.MoveNext())
                {
                    var entry = it.Entry;
                    // Invalidates the compile cache of every context whose key starts with the
                    // master key text; the contexts themselves stay in the table.
                    if (((string)entry.Key).StartsWith(masterKey))
                    {
                        ((ProgCompileContext)entry.Value).InvalidateCompileCache();
                    }
                }
            }
        }

        /// <summary>
        /// Works on a snapshot, so sessions added meanwhile are not reset. Sessions without a site
        /// are skipped.
        /// </summary>
        public void ResetVariableManager(IVariableContext varContext)
        {
            var it = _getSessionsEnumerator();
            while (it.MoveNext())
            {
                var session = (ValdazaSession)it.Current;
                if (session.Site != null)
                    session.ResetVariableManager(varContext);
            }
        }

        /// <summary>
        /// registration table
        /// </summary>
        readonly UbiLock _registrationLock = new UbiLock();

        //////////////////////////////////////////////////////////////////
        // threads and session management
        /////////////////////////////////////////////////////////////////

        //---------------------------------------------
        private UbiHashtable _threadSession;
        /// <summary>
        /// Write-only map from the current managed thread id to the session being served.
        /// ProcessValdazaRequest sets it before rendering and removes it afterwards, except after
        /// mail renders.
        /// </summary>
        public ValdazaSession Session
        {
            set
            {
                lock (_threadSession.SyncRoot)
                {
                    string key = "" + Thread.CurrentThread.ManagedThreadId;
                    _threadSession[key] = value;
                }
            }
        }

        public void RemoveSession()
        {
            lock (_threadSession.SyncRoot)
            {
                string key = "" + Thread.CurrentThread.ManagedThreadId;
                _threadSession.Remove(key);
            }
        }

        public ValdazaSession CurrentSession
        {
            get
            {
                ValdazaSession session;
                // Design mode ignores the thread map and always returns the session stored under
                // DESIGN_SESSION_ID.
                if (IsDesignMode)
                {
                    lock (SessionCache.SyncRoot)
                    {
                        session =
                            (ValdazaSession)SessionCache[DESIGN_SESSION_ID];
                    }
                }
                else
                {
                    lock (_threadSession.SyncRoot)
                    {
                        string key = "" + Thread.CurrentThread.ManagedThreadId;
                        session = (ValdazaSession)_threadSession[key];
                    }
                }
                return session;
            }
        }

        //==============================================================
        // RESOURCE / MASTER EXCEPTION MANAGEMENT
        //==============================================================
        private void _setException(string key, string siteName, UbiException ex)
        {
            // The first error wins: an entry already present for "key#siteName" is kept. A caller
            // that wants to replace an error must clear it first, as _checkStateDelegate does.
            lock (_exceptionCache.SyncRoot)
            {
                if (_exceptionCache[key + "#" + siteName] == null)
                    _exceptionCache[key + "#" + siteName] = ex;
            }
        }

        private UbiException _getException(string key, string siteName)
        {
            lock (_exceptionCache.SyncRoot)
            {
                return (UbiException)_exceptionCache[key + "#" + siteName];
            }
        }
        private void _clearException(string key, string siteName)
        {
            lock (_exceptionCache.SyncRoot)
            {
                _exceptionCache.Remove(key + "#" + siteName);
            }
        }

        /// <summary>
        /// Returns false and leaves the stored info unchanged when the key is already registered.
        /// </summary>
        private bool _register(string masterKey, ValdazaMasterInfo masterInfo)
        {
            lock (_registrationLock)
            {
                if (RegisteredMasters[masterKey] != null)
                    return false;
                else
                {
                    RegisteredMasters[masterKey] = masterInfo;
                    return true;
                }
            }
        }

        private ValdazaMasterInfo _getMasterInfo(string masterKey)
        {
            lock (_registrationLock)
            {
                return (ValdazaMasterInfo)RegisteredMasters[masterKey];
            }
        }

        /// <summary>
        /// GetVariables
        /// </summary>        
        public object[] GetVar(string scriptName, string varName, ValdazaVariableScopeEnum scope)
        {
            // Returns one value per session that has a site, in snapshot order.
            var it = _getSessionsEnumerator();
            var result = new UbiArrayList();
            while (it.MoveNext())
            {
                var session = (ValdazaSession)it.Current;
                if (session.Site != null)
                    result.Add(session.GetVar(scriptName, varName, scope));
            }
            return result.Array;
        }

        /**************************************************************
         * WORLD Management
         **************************************************************/
        public ValdazaWorld World { get; private set; }

        /// <summary>
        /// Takes the element's type name, keeps the part after the last dot if there is one, and
        /// reports whether World has a domain registered under that name.
        /// </summary>
        public bool IsNewXml(ValdazaElement elm)
        {
            string elmType = elm.GetType().Name;
            int idx = elmType.LastIndexOf(".");
            if (idx >= 0)
                elmType = UbiString.SubString(elmType, idx + 1);
            if (World.LookupDomain(elmType) != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// DisplayValdazaStateLn
        /// </summary>
        /// <param name="st"></param>
        public static void DisplayValdazaStateLn(string st)
        {
            // State lines go to the debug log only when DisplayState is on.
            if (!ValdazaEnvironment.DisplayState)
                return;
            UbiLog.Debug(st);
        }

        public static void DisplayValdazaState(string st)
        {
            if (!ValdazaEnvironment.DisplayState)
                return;
            UbiLog.Debug(st);
        }


        /// <summary>
        /// Closes the definition phase: the render engine first, then World, then each resource
        /// manager present at this moment.
        /// </summary>
        public void EndInit()
        {
            RenderEngine.EndInit();
            World.EndWorldDefinition();
            lock (_resourceManagers.SyncRoot)
            {
                var it = _resourceManagers.Values.GetEnumerator();
                while (it.MoveNext())
                {
                    ((ValdazaResourceManager)it.Current).EndWorldDefinition();
                }
            }
        }

        //==============================================================
        // COMPLIE CONTEXT EXTENDER
        //==============================================================
        UbiHashtable _compileContextExtender;

        /// <summary>
        /// Extenders must be registered before any master-wide compile context is created, because
        /// they are applied only when such a context is built. EndCompileContextExtenderDefinition
        /// then marks the table read-only.
        /// </summary>
        public void RegisterCompileContextExtenders(string helperName, ICompileContextExtender obj)
        {
            _compileContextExtender[helperName] = obj;
        }

        public ICompileContextExtender GetCompileContextExtender(string helperName)
        {
            return (ICompileContextExtender)_compileContextExtender[helperName];
        }

        public void EndCompileContextExtenderDefinition()
        {
            _compileContextExtender.SetReadOnly();
        }

        //==============================================================
        // ENGINE EXTENDER
        //==============================================================
        UbiHashtable _engineExtender;

        public void RegisterEngineExtender(string helperName, IEngineExtenderFactory obj)
        {
            lock (_engineExtender.SyncRoot)
            {
                _engineExtender[helperName] = obj;
            }
        }

        /// <summary>
        /// Stores an extender instance under the name, replacing any factory stored there.
        /// </summary>
        public void RegisterEngineExtender(string helperName, IEngineExtender obj)
        {
            lock (_engineExtender.SyncRoot)
            {
                _engineExtender[helperName] = obj;
            }
        }

        public IEngineExtenderFactory GetEngineExtenderFactory(string helperName)
        {
            lock (_engineExtender.SyncRoot)
            {
                return (IEngineExtenderFactory)_engineExtender[helperName];
            }
        }

        /// <summary>
        /// The table may hold either an extender or a factory under a name. A stored extender is
        /// returned as is. For a factory, GetExtender is called with "ValdazaServer" and this
        /// server on every call. An unknown name gives null.
        /// </summary>
        public IEngineExtender GetEngineExtender(string helperName)
        {
            object o = null;
            lock (_engineExtender.SyncRoot)
            {
                o = _engineExtender[helperName];
            }
            if (o is IEngineExtender)
                return (IEngineExtender)o;
            var factory = (IEngineExtenderFactory)o;
            if (factory != null)
                return factory.GetExtender("ValdazaServer", this);
            return null;
        }

        public IDictionaryEnumerator GetEngineExtenderEnumerator()
        {
            lock (_engineExtender.SyncRoot)
            {
                return _engineExtender.GetEnumerator();
            }
        }

        public void EndEngineExtenderDefinition()
        {
            _engineExtender.SetReadOnly();
        }

        //==============================================================
        // GESTION DES NOTIFICATIONS
        //==============================================================
        public UbiStringResourceDelegate NotAuthorizedMessage { get; set; }
        public UbiStringResourceDelegate OverSessionMessage { get; set; }
        /// <summary>
        /// The start of a site update needs no action; only its end is acted on.
        /// </summary>
        public void StartSiteUpdate(string siteName)
        {
        }

        public void EndSiteUpdate(string siteName)
        {
            ValdazaSite site = GetSite(siteName);
            if (site == null)
                return;
            // Bumps the site's data-source version and notifies the event handler. An unknown site
            // is ignored.
            site.IncDatasourceVersion();
            if (EventHandler != null)
                EventHandler.EndSiteUpdate(site);
        }

        /// <summary>
        /// Create and delete both drop any cached site with the name, so the next request rebuilds
        /// it from current data.
        /// </summary>
        public void CreateSite(string siteName)
        {
            InvalidateSite(siteName);
        }

        public void DeleteSite(string siteName)
        {
            InvalidateSite(siteName);
        }

        public static bool IsMasterReadOnlyS { get => Server.IsMasterReadOnly; set => Server.IsMasterReadOnly = value; }
        public bool IsMasterReadOnly { get; set; } = ValdazaEnvironment.IsMasterReadOnly;

        /// <summary>
        /// Appends counter reports for each resource manager, each cached site and each cached
        /// session, under their table locks. Does nothing when counters are disabled.
        /// </summary>
        public void _counterReport(StringBuilder builder)
        {
            if (!ValdazaEnvironment.CountersEnabled)
                return;

            builder.Append("\n");
            builder.Append("============================================\n");
            builder.Append(" Global Server Counter\n");
            builder.Append("============================================\n");
            builder.Append("\n");
            lock (_registrationLock)
            {
                var it = _resourceManagers.Values.GetEnumerator();
                while (it.MoveNext())
                {
                    ((ValdazaResourceManager)it.Current).Counters.CounterReport(builder);
                }
            }

            builder.Append("\n");
            builder.Append("============================================\n");
            builder.Append(" Site Server Counter\n");
            builder.Append("============================================\n");
            builder.Append("\n");
            lock (SiteCache.SyncRoot)
            {
                var it = SiteCache.Values.GetEnumerator();
                while (it.MoveNext())
                {
                    ValdazaSite site = (ValdazaSite)it.Current;
                    builder.Append("\n");
                    builder.Append("---------------------------\n");
                    builder.Append("Site " + site.SiteName + "\n");
                    builder.Append("---------------------------\n");
                    builder.Append("\n");
                    site.Counters.CounterReport(builder);
                }
            }


            builder.Append("\n");
            builder.Append("============================================\n");
            builder.Append(" Session Server Counter\n");
            builder.Append("============================================\n");
            builder.Append("\n");
            lock (SessionCache.SyncRoot)
            {
                var it = SessionCache.Values.GetEnumerator();
                while (it.MoveNext())
                {
                    ValdazaSession session = (ValdazaSession)it.Current;
                    builder.Append("\n");
                    builder.Append("---------------------------------------\n");
                    builder.Append("Session " + session.Key + "\n");
                    builder.Append("---------------------------------------\n");
                    builder.Append("\n");
                    session.Counters.CounterReport(builder);
                }
            }
        }

        //==============================================================
        // WORLD MANAGEMENT
        //==============================================================
        readonly UbiHashtable _worldTable;

        /// <summary>
        /// World management 
        /// </summary>
        public void EndWorldDefinition()
        {
            _worldTable.SetReadOnly();
        }

        /// <summary>
        /// Adds a world with no replacement.
        /// </summary>
        public ValdazaWorldInfo AddWorld(string worldName, string worldVersion, string masterKey)
        {
            return AddWorld(worldName, worldVersion, masterKey, null);
        }

        /// <summary>
        /// Stores a world under "name_version", for example "shop_2", replacing any earlier entry
        /// with that key.
        /// </summary>
        public ValdazaWorldInfo AddWorld(string worldName, string worldVersion, string masterKey, ValdazaWorldInfo replaceBy)
        {
            string worldKey = worldName + "_" + worldVersion;
            ValdazaWorldInfo world = new ValdazaWorldInfo(worldName, worldVersion, masterKey, replaceBy);

            lock (_registrationLock.SyncRoot)
            {
                _worldTable[worldKey] = world;
            }
            return world;
        }

        public ValdazaWorldInfo GetWorld(string worldName, string worldVersion)
        {
            string worldKey = worldName + "_" + worldVersion;
            return (ValdazaWorldInfo)_worldTable[worldKey];
        }

        /// <summary>
        /// Throws when no world matches the name and version; otherwise returns that world's master
        /// key.
        /// </summary>
        public string GetMasterKey(string worldName, string worldVersion)
        {
            //---
            ValdazaWorldInfo world = ValdazaServer.Server.GetWorld(worldName, worldVersion);
            if (world == null)
                throw new UbiException(EngineLocalizedStringsBase.ERR_WORLD_NOSUPPORT + worldName + "_" + worldVersion);
            return world.MasterKey;
        }

        public ValdazaWorldInfo GetWorld(string worldKey)
        {
            return (ValdazaWorldInfo)_worldTable[worldKey];
        }

        /// <summary>
        /// Returns the first world with the name in table order, or the world it names as its
        /// replacement. Returns null when no world has that name.
        /// </summary>
        public ValdazaWorldInfo GetLastWorldVersion(string worldName)
        {
            foreach (ValdazaWorldInfo world in _worldTable.Values)
            {
                if (world.WorldName.Equals(worldName))
                {
                    if (world.ReplaceBy != null)
                        return world.ReplaceBy;
                    else
                        return world;
                }
            }
            return null;
        }

        WebServer _webServer;
        ValdazaInternalHttpConnector _internalHttpCnx;
        string _internalMasterKey;
        Random _randGen;
        UbiMemory.GlobalInfo _glb;
        /// <summary>
        /// Reads the internal connector, so StartInternalWebServer must have run first.
        /// </summary>
        public string LocalTempFile => _internalHttpCnx.LocalOutputPath;

        /// <summary>
        /// Starts the embedded web server on the configured port and routes its callbacks here. One
        /// internal connector is created and reused by every GET and POST, which overwrite its
        /// query and form values each time.
        /// </summary>
        public void StartInternalWebServer(string masterKey, string rootPath)
        {
            _webServer = new WebServer();
            _webServer.Port = ValdazaEnvironment.WebServerPort;
            _webServer.WebRootPath = rootPath;
            _webServer.WebServerNotify = this;
            _webServer.Run();
            _internalMasterKey = masterKey;
            _internalHttpCnx = new ValdazaInternalHttpConnector(_internalMasterKey, "");
        }

        /// <summary>
        /// GET requests get an empty form collection, so no form values from an earlier POST remain
        /// on the shared connector.
        /// </summary>
        public bool OnGet(NameValueCollection getVar, Connection cnx)
        {
            _internalHttpCnx.QueryStringValues = getVar;
            _internalHttpCnx.FormValues = new NameValueCollection();

            ProcessInternalRequest(cnx);
            return false;
        }

        public bool OnPost(NameValueCollection getVar, NameValueCollection postVar, Connection cnx)
        {
            _internalHttpCnx.QueryStringValues = getVar;
            _internalHttpCnx.FormValues = postVar;

            ProcessInternalRequest(cnx);
            return false;
        }

        /// <summary>
        /// Renders with the "pdf" device and an empty site name, then answers with an HTML page
        /// that embeds the file named by the connector's OutputFileName. OutputFileName is reset
        /// first, so a render that produces no file does not reuse the previous name.
        /// </summary>
        public void ProcessInternalRequest(Connection cnx)
        {
            _internalHttpCnx.OutputFileName = null;
            _internalHttpCnx.Device = "pdf";

            ProcessValdazaRequest(_internalHttpCnx, "", _internalMasterKey);

            string fileName = _internalHttpCnx.OutputFileName;
            cnx.SetHtmlContentType();
            cnx.SendString("<html>");

            cnx.SendString("<body style=\"margin:0\">");

            cnx.SendString(
                "<object id=\"PDFObj\" height=100% width=100% type=\"application/pdf\" data=\"" + fileName + "\"></object>");


            // toPdf forwards its four arguments to the embedded PDF object through postMessage, if
            // that object exists.
            cnx.SendString("<script>");
            cnx.SendString("function toPdf(arg1, arg2, arg3, arg4)");
            cnx.SendString("{");
            cnx.SendString("   var PDFObject = document.getElementById('PDFObj');");
            cnx.SendString("   if (PDFObject!=null)");
            cnx.SendString("      PDFObject.postMessage([arg1, arg2, arg3, arg4])");
            cnx.SendString("}");
            cnx.SendString("</script>");
            cnx.SendString("</body>");

            cnx.SendString("</html>");
        }

        /// <summary>
        /// PUT requests are rejected with NotSupportedException.
        /// </summary>
        public bool OnPut(NameValueCollection getPut, string putStr, Connection cnx)
        {
            throw new NotSupportedException();
        }
        #region ISessionHandler Members

        private delegate string _enumHashFormatDelegate(object obj);

        /// <summary>
        /// Dictionary keyed by session key, built under a lock on the session-table object itself.
        /// </summary>
        public Dictionary<string, ISession> GetSessionList(object filter)
        {
            lock (SessionCache)
            {
                var list = new Dictionary<string, ISession>();
                foreach (ValdazaSession ses in SessionCache.Values)
                {
                    list[ses.Key] = ses;
                }
                return list;
            }
        }

        public void InvalidateSession(string sessionKey)
        {
            RemoveSession(sessionKey);
        }

        #endregion

        /// <summary>
        /// Request handler added by AddDefaultHandler under the key "defaultsgx". It keeps the
        /// servlet to look up each site's master key.
        /// </summary>
        private class ValdazaHandler : UbiServlet.Handler
        {
            readonly ValdazaServer _server;
            readonly UbiServlet _servlet;

            public ValdazaHandler(ValdazaServer server, UbiServlet servlet, string key)
                : base(servlet, key)
            {
                this._server = server;
                this._servlet = servlet;
            }

            /// <summary>
            /// Makes sure a host session exists. When it is missing or ended, one is created with
            /// device capabilities read from the user agent, and those capabilities also set the
            /// spider flag. It then builds the connector, with the site's URL path under the
            /// virtual directory and the lower-cased site name, before handing over to
            /// ProcessValdazaRequest.
            /// </summary>
            public override void Process(UbiHttpContext httpCx)
            {
                UbiHttpSession session = (UbiHttpSession)httpCx.Session;
                string siteName = httpCx.SiteName;
                if (session == null || session.IsEnd())
                {
                    DeviceCaps caps = new DeviceCaps();
                    caps.LoadCapabilities(httpCx.UserAgent);
                    session = httpCx.CreateSession(this, caps, siteName, caps.IsSpider);
                }
                string masterKey = _servlet.GetValdazaMasterKey(siteName);
                ValdazaHttpConnector cnx = new ValdazaHttpConnector(httpCx);
                cnx.SitePath = FileManager.FileManager.AppendUrlPath(
                        UbiServlet.VirtualDirectory, siteName, false);
                cnx.SiteName = siteName.ToLower();
                // lock around spider
                if (session.DeviceCapabilities.IsSpider)
                {
                    // Requests from sessions flagged as spiders are serialized on the host session
                    // object; all other requests run concurrently.
                    lock (session)
                    {
                        _server.ProcessValdazaRequest(cnx, siteName, masterKey);
                    }
                }
                else
                {
                    _server.ProcessValdazaRequest(cnx, siteName, masterKey);
                }
            }
        }

        /// <summary>
        /// Maintenance-only handler, added under the key "debugsgx".
        /// </summary>
        private class ValdazaDebugHandler : UbiServlet.Handler
        {
            readonly ValdazaServer _server;
            readonly UbiServlet _servlet;

            public ValdazaDebugHandler(ValdazaServer server, UbiServlet servlet, string key)
                : base(servlet, key)
            {
                this._server = server;
                this._servlet = servlet;
            }

            /// <summary>
            /// Builds or finds the site for the request, then writes the debug banner instead of a
            /// page.
            /// </summary>
            public override void Process(UbiHttpContext httpCx)
            {

                var req = new ValdazaHttpConnector(httpCx);
                string masterKey = _servlet.GetValdazaMasterKey(req.SiteName);
                _server._debugTopBanner(req, _server.InitSite(masterKey, req.SiteName), masterKey);

            }
        }

        /// <summary>
        /// Maintenance page with three parts: a row of links that select a module through
        /// __valdaza_module, the selected module's output inside pre tags, and a table of request
        /// and server state. Modules act on the request's master and site, and several of them
        /// clean or toggle live server state. GC and CLEANALL are accepted even though no link
        /// shows them.
        /// </summary>
        private void _debugTopBanner(
                ValdazaConnector req, ValdazaSite valdazaSite, string masterKey)
        {
            var rm = GetResourceManager(masterKey);
            string siteName = req.SiteName;
            string sessionId = req.SessionKey;

            StringBuilder html = new StringBuilder(500);

            _debugBuff = new StringBuilder();

            html.Append("<hr>");
            html.Append("<font size=\"2\">");
            html.Append("<a href=\"?__valdaza_module=\">#</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CK\">{CK}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CKREC\">{CKRec}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CKREL\">{CKRel}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CKVER\">{CKVer}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=RM\">{RM}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=RMS\">{RMs}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=FM\">{FM}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=FMS\">{FMs}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=RELOAD\">{Reload}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=SITE\">{Site}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=SESSION\">{Session}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=SESSIONSHORT\">{SessionShort}</a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=REQ\"> {Req} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=MEM\"> {MEM} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CLEANM\"> {Clean Master} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CLEANS\"> {Clean Site} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CLEANALLSESSION\"> {Clean All Sessions} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CLEANALLSITE\"> {Clean All Sites} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CLEANFM\"> {Clean File Manager} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=COMPACT\"> {CompactMem} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=MSLIST\"> {MsList} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=MRO\"> {Master RO} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=FMO\"> {FullMaster Ov} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=DCOUNT\"> {Display Counter Report} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=MEMREPORT\"> {Global Memory Report} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=RESETGLB\"> {Reset CACHE Report} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=CACHEINVALIDATE\"> {CACHE Invalidate} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=INVALIDATESEC\"> {SECONDARY CACHE Invalidate} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"?__valdaza_module=RECALCSEC\"> {SECONDARY CACHE Stat Recalc} </a>");
            html.Append(RenderingContext.SPACE);
            html.Append("<a href=\"\"> {MF} </a>");
            html.Append("</font>");
            html.Append("<br><hr>");

            string module = req.StringArg("__valdaza_module", null);
            if (module != null)
            {
                html.Append("<pre>");
                var coll = new UbiHashtable();
                var preloads = new UbiHashtable();
                if (module.Equals("RM"))
                {
                    LogHelper log = new LogHelper(LogOption.OPTION_HTML);
                    rm.ToString(false, log);
                    html.Append(log);
                }
                else if (module.Equals("CK"))
                {
                    // CK runs a full state check for the site without post-load bypass, then dumps
                    // the manager and the file manager. The CK family of modules needs a non-null
                    // valdazaSite.
                    LogHelper log = new LogHelper(LogOption.OPTION_HTML);
                    rm.CheckState(valdazaSite, siteName, null, masterKey,
                                  valdazaSite.ProgCompileContext, false, null, null);
                    rm.ToString(true, log);
                    rm.FileManager.ToString(true, false, log);
                    html.Append(log);
                }
                else if (module.Equals("GC"))
                {
                    UbiMemory.Collect();
                }
                else if (module.Equals("CKREC"))
                {
                    LogHelper log = new LogHelper(LogOption.OPTION_HTML);
                    // CKREC, CKREL and CKVER each run one stage of the state check on its own,
                    // using the empty preload and collection tables made above.
                    rm.CheckStateReconciliateOrphane(valdazaSite.ProgCompileContext, (UbiHashtable)preloads);
                    rm.ToString(true, log);
                    rm.FileManager.ToString(true, false, log);
                    html.Append(log);
                }
                else if (module.Equals("CKREL"))
                {
                    LogHelper log = new LogHelper(LogOption.OPTION_HTML);
                    rm.CheckStateReloadResource(valdazaSite.ProgCompileContext, (UbiHashtable)preloads, coll);
                    rm.ToString(true, log);
                    rm.FileManager.ToString(true, false, log);
                    html.Append(log);
                }
                else if (module.Equals("CKVER"))
                {
                    LogHelper log = new LogHelper(LogOption.OPTION_HTML);
                    rm.CheckStateVerifyCompilationState(valdazaSite.ProgCompileContext, (UbiHashtable)preloads);
                    rm.ToString(true, log);
                    rm.FileManager.ToString(true, false, log);
                    html.Append(log);
                }
                else if (module.Equals("RMS"))
                {
                    LogHelper log = new LogHelper(LogOption.OPTION_NONE);
                    rm.ToString(true, log);
                    html.Append(log);
                }
                else if (module.Equals("FM"))
                {
                    LogHelper log = new LogHelper(LogOption.OPTION_HTML);
                    if (rm.FileManager != null)
                        rm.FileManager.ToString(false, true, log);
                    html.Append(log);
                }
                else if (module.Equals("FMS"))
                {
                    LogHelper log = new LogHelper(LogOption.OPTION_HTML);
                    if (rm.FileManager != null)
                        rm.FileManager.ToString(true, true, log);
                    html.Append(log);
                }
                //------------------------------
                else if (module.Equals("SESSION"))
                {
                    html.Append(
                            _enumHash("Session", "", SessionCache,
                                    new _enumHashFormatDelegate(_formatString)));
                }
                else if (module.Equals("SESSIONSHORT"))
                {
                    // The column headings use the same pattern that ValdazaSession uses for its
                    // short form.
                    string header = string.Format(ValdazaSession.SessionFormater, new Object[] {
                                    "site", "sessionKey", "section",
                                    "createTick", "create", "actionTick",
                                    "action", "Device" });
                    html.Append(
                            _enumHash("Session", header, SessionCache,
                                    new _enumHashFormatDelegate(_formatShortString)));
                }

                    //---
                else if (module.Equals("REQ"))
                {
                    html.Append(
                            _displayRequest(req.QueryStringValues));
                    html.Append(
                            _displayRequest(req.FormValues));
                }
                    //--------------------------
                else if (module.Equals("SITE"))
                {
                    html.Append(
                            _enumHash("Site", "", SiteCache,
                                    new _enumHashFormatDelegate(_formatString)));
                }
                else if (module.Equals("RELOAD"))
                {
                    // RELOAD invalidates the request's site, then shows the file manager, the
                    // resource manager, the site table and the session table. Nothing happens when
                    // there is no site name.
                    if (!string.IsNullOrEmpty(siteName))
                    {
                        html.Append("reload site name : " + siteName);
                        InvalidateSite(siteName);

                        LogHelper log = new LogHelper(LogOption.OPTION_HTML);
                        rm.FileManager.ToString(true, true, log);
                        html.Append(log);
                        log = new LogHelper(LogOption.OPTION_NONE);
                        rm.ToString(true, log);
                        html.Append(log);

                        html.Append(
                                _enumHash("Site", "", SiteCache,
                                        new _enumHashFormatDelegate(_formatString)));

                        html.Append(
                                _enumHash("Session", "", SessionCache,
                                        new _enumHashFormatDelegate(_formatString)));
                    }
                }
                    //-----------------------
                else if (module.Equals("MEM"))
                {
                    _displayMemoryReport("Valdaza Memory Report");
                    // Memory figures are divided by 1024. Unmanaged is the working set minus
                    // managed memory; for example, 300000 and 180000 give (300000-180000)/1024 =
                    // 117.
                    html.Append("Managed : " + UbiMemory.UsedMemory / 1024);
                    html.Append("<br>");
                    html.Append("Managed (hint) : " + UbiMemory.UsedMemoryHint / 1024);
                    html.Append("<br>");
                    html.Append("Total : " + UbiMemory.WorkingSet / 1024);
                    html.Append("<br>");
                    html.Append("PeakManaged : " + UbiMemory.PeakUsedMemory / 1024);
                    html.Append("<br>");
                    html.Append("PeakManaged (hint) : " + UbiMemory.PeakUsedMemoryHint / 1024);
                    html.Append("<br>");
                    html.Append("PeakTotal : " + UbiMemory.PeakWorkingSet / 1024);
                    html.Append("<br>");
                    html.Append("Unmanaged : " + (UbiMemory.WorkingSet - UbiMemory.UsedMemory) / 1024);
                    html.Append("<br>");
                    html.Append("<br>");

                    _displaySecondaryCacheStat(html);
                }
                else if (module.Equals("INVALIDATESEC"))
                {
                    // Statistics are shown before and after the action, so its effect is visible.
                    _displaySecondaryCacheStat(html);
                    if (_secCache != null)
                        _secCache.Invalidate();
                    _displaySecondaryCacheStat(html);
                }
                else if (module.Equals("RECALCSEC"))
                {
                    _displaySecondaryCacheStat(html);
                    if (_secCache != null)
                        _secCache.ForceStatRecalc();
                    _displaySecondaryCacheStat(html);
                }
                else if (module.Equals("COMPACT"))
                {
                    UbiMemory.Collect();
                    UbiMemory.TrimWorkingSet();
                }
                else if (module.Equals("CLEANM"))
                {
                    CleanMaster(masterKey);
                }
                else if (module.Equals("CLEANFM"))
                {
                    CleanFileManager(masterKey);
                }
                else if (module.Equals("CLEANS"))
                {
                    InvalidateSite(valdazaSite);
                }
                else if (module.Equals("CLEANALLSESSION"))
                {
                    _cleanAllSessions();
                }
                else if (module.Equals("CLEANALLSITE"))
                {
                    _cleanAllSite();
                }
                else if (module.Equals("CLEANALL"))
                {
                    CleanAll();
                }
                else if (module.Equals("MSLIST"))
                {
                    html.Append(
                            _enumHash("master list", "", RegisteredMasters,
                                    new _enumHashFormatDelegate(_formatString)));
                }
                else if (module.Equals("MRO"))
                {
                    // MRO and FMO toggle their flags. FMO changes the stored field, which has no
                    // effect on FullMasterOverload in design mode.
                    IsMasterReadOnly = !IsMasterReadOnly;
                }
                else if (module.Equals("FMO"))
                {
                    _fullMasterOverload = !_fullMasterOverload;
                }
                else if (module.Equals("DCOUNT"))
                {
                    var builder = new StringBuilder(10000);
                    _counterReport(builder);
                    html.Append(builder);
                }
                else if (module.Equals("MEMREPORT"))
                {
                    // The allocation snapshot is stored in _glb, so the CACHEREPORT links in this
                    // table show details from the same snapshot.
                    _glb = UbiMemory.GetAllocationsInfos();
                    html.Append("<table>");
                    html.Append("<tr>");
                    html.Append("<td>");
                    html.Append("NumberOfInstance");
                    html.Append("</td>");
                    html.Append("<td>");
                    html.Append("" + _glb.NumberOfInstances);
                    html.Append("</td>");
                    html.Append("</tr>");
                    html.Append("<tr>");
                    html.Append("<td>");
                    html.Append("NumberofTypes");
                    html.Append("</td>");
                    html.Append("<td>");
                    html.Append("" + _glb.NumberOfTypes);
                    html.Append("</td>");
                    html.Append("</tr>");
                    html.Append("<tr>");
                    html.Append("<td>");
                    html.Append("TotalSize");
                    html.Append("</td>");
                    html.Append("<td>");
                    html.Append("" + _glb.TotalSize);
                    html.Append("</td>");
                    html.Append("</tr>");
                    html.Append("</table>");

                    html.Append("<table border=\"1\">");
                    _displayCacheInfoHeader(html);
                    foreach (UbiMemory.CacheInfo sub in _glb.CachesInfos)
                    {
                        _displayCacheInfo(html, sub, false);
                    }
                    html.Append("</table>");
                }
                else if (module.Equals("CACHEREPORT") || module.Equals("CACHEREPORTR"))
                {
                    // CACHEREPORTR takes a fresh snapshot. CACHEREPORT reuses the one from the
                    // last MEMREPORT or CACHEREPORTR, which RESETGLB discards. A missing
                    // __valdaza_cache value selects caches with an empty table prefix.
                    if (module.Equals("CACHEREPORTR"))
                    {
                        _glb = UbiMemory.GetAllocationsInfos();
                    }
                    string prefix = req.StringArg("__valdaza_cache", null);
                    foreach (UbiMemory.CacheInfo sub in _glb.CachesInfos)
                    {
                        if (prefix == null)
                            prefix = "";
                        if (prefix.Equals(sub.Cache.ConnectionInfo.TablePrefix))
                        {
                            html.Append("<br>");
                            html.Append("<br>");
                            html.Append("<table border=\"1\">");
                            _displayCacheInfoHeader(html);
                            _displayCacheInfo(html, sub, true);
                            html.Append("</table>");
                            html.Append("<br>");
                            html.Append("<br>");
                            html.Append("<br>");
                            html.Append("<table border=\"1\">");
                            html.Append("<tr>");
                            html.Append("<td>");
                            html.Append("Classmap");
                            html.Append("</td>");
                            html.Append("<td>");
                            html.Append("Total Size");
                            html.Append("</td>");
                            html.Append("<td>");
                            html.Append("NumberOfInstance");
                            html.Append("</td>");
                            html.Append("</tr>");
                            foreach (UbiMemory.ClassMapInfo sub2 in sub.ClassMapsInfos)
                            {
                                html.Append("<tr>");
                                html.Append("<td>");
                                html.Append(((UbiDomain)sub2.ClassMap.Factory).Name ?? "");
                                html.Append("</td>");
                                html.Append("<td>");
                                html.Append("" + sub2.TotalSize);
                                html.Append("</td>");
                                html.Append("<td>");
                                html.Append("" + sub2.NumberOfInstances);
                                html.Append("</td>");
                                html.Append("</tr>");
                            }
                            html.Append("</table>");
                        }
                    }

                }
                else if (module.Equals("RESETGLB"))
                {
                    _glb = null;
                }
                else if (module.Equals("CACHEINVALIDATE"))
                {
                    // Only caches with a table prefix are asked to invalidate. Memory is reported
                    // before and after a collection.
                    var caches = UbiCache.GetValidCaches();
                    foreach (UbiCache cache in caches)
                    {
                        if (!string.IsNullOrEmpty(cache.ConnectionInfo.TablePrefix))
                        {
                            cache.TryToInvalidate(false);
                        }
                    }
                    html.Append("Invalidate all cache !!");
                    html.Append("<br>");
                    html.Append("MEMORY_REPORT : Total=" + UbiMemory.WorkingSet / 1024
                                + " PeakTotal=" + UbiMemory.PeakWorkingSet / 1024
                                + " Managed=" + UbiMemory.UsedMemory / 1024
                                + " PeakManaged=" + UbiMemory.PeakUsedMemory / 1024
                                + " Unmanaged=" +
                                (UbiMemory.WorkingSet - UbiMemory.UsedMemory) / 1024
                                + " TotalCachedObjects=" +
                                UbiCache.GetTotalCachedObjectsCount());
                    html.Append("<br>");
                    UbiMemory.Collect();
                    html.Append("MEMORY_REPORT : Total=" + UbiMemory.WorkingSet / 1024
                                + " PeakTotal=" + UbiMemory.PeakWorkingSet / 1024
                                + " Managed=" + UbiMemory.UsedMemory / 1024
                                + " PeakManaged=" + UbiMemory.PeakUsedMemory / 1024
                                + " Unmanaged=" +
                                (UbiMemory.WorkingSet - UbiMemory.UsedMemory) / 1024
                                + " TotalCachedObjects=" +
                                UbiCache.GetTotalCachedObjectsCount());
                    html.Append("<br>");
                }
                html.Append("</pre>");
            }

            html.Append("<br><hr>");

            html.Append("<table>");
            html.Append("<tr>");
            html.Append("<td>");
            html.Append("<b>siteName</b>");
            html.Append("</td>");
            html.Append("<td>");
            // Values taken from the request are HTML-encoded in this table.
            html.Append(System.Net.WebUtility.HtmlEncode(req.SiteName));
            html.Append("</td>");
            html.Append("</tr>");
            html.Append("<tr>");
            html.Append("<td>");
            html.Append("<b>action</b>");
            html.Append("</td>");
            html.Append("<td>");
            html.Append(System.Net.WebUtility.HtmlEncode(req.StringArg("__valdaza_action", "")));
            html.Append("</td>");
            html.Append("</tr>");
            html.Append("<tr>");
            html.Append("<td>");
            html.Append("<b>Current thread</b>");
            html.Append("</td>");
            html.Append("<td>");
            html.Append(Thread.CurrentThread.ManagedThreadId);
            html.Append("</td>");
            html.Append("</tr>");
            html.Append("<tr>");
            html.Append("<td>");
            html.Append("<b>Session ID</b>");
            html.Append("</td>");
            html.Append("<td>");
            html.Append(System.Net.WebUtility.HtmlEncode(sessionId + "@" + siteName));
            html.Append("</td>");
            html.Append("</tr>");
            html.Append("<tr>");
            html.Append("<td>");
            html.Append("<b>Master RO</b>");
            html.Append("</td>");
            html.Append("<td>");
            html.Append(IsMasterReadOnly);
            html.Append("</td>");
            html.Append("</tr>");
            html.Append("<tr>");
            html.Append("<td>");
            html.Append("<b>Full master Ov</b>");
            html.Append("</td>");
            html.Append("<td>");
            html.Append(_fullMasterOverload);
            html.Append("</td>");
            html.Append("</tr>");
            html.Append("</table>");

            html.Append("<hr>");
            req.Write(html.ToString());
        }

        private void _displayCacheInfoHeader(StringBuilder html)
        {
            html.Append("<tr>");
            html.Append("<td>");
            html.Append("Cache");
            html.Append("</td>");
            html.Append("<td>");
            html.Append("Prefix");
            html.Append("</td>");
            html.Append("<td>");
            html.Append("Total Size");
            html.Append("</td>");
            html.Append("<td>");
            html.Append("NumberOfInstance");
            html.Append("</td>");
            html.Append("<td>");
            html.Append("Refresh");
            html.Append("</td>");
            html.Append("</tr>");

        }

        /// <summary>
        /// The refresh flag picks the detail link. The detail view links to CACHEREPORTR, so the
        /// snapshot is taken again; the summary links to CACHEREPORT, so the snapshot is reused.
        /// </summary>
        private void _displayCacheInfo(StringBuilder html, UbiMemory.CacheInfo cInfo, bool refresh)
        {
            html.Append("<tr>");
            html.Append("<td>");
            html.Append(cInfo.Cache.DisplayName ?? "");
            html.Append("</td>");
            html.Append("<td>");
            html.Append(cInfo.Cache.ConnectionInfo.TablePrefix ?? "");
            html.Append("</td>");
            html.Append("<td>");
            html.Append("" + cInfo.TotalSize);
            html.Append("</td>");
            html.Append("<td>");
            html.Append("" + cInfo.NumberOfInstances);
            html.Append("</td>");
            html.Append("<td>");
            if (refresh)
            {
                html.Append("<a href=" + "\"?__valdaza_module=CACHEREPORTR&__valdaza_cache=" + cInfo.Cache.ConnectionInfo.TablePrefix + "\"> Detail</a>");
            }
            else
            {
                html.Append("<a href=" + "\"?__valdaza_module=CACHEREPORT&__valdaza_cache=" + cInfo.Cache.ConnectionInfo.TablePrefix + "\"> Detail</a>");
            }
            html.Append("</td>");
            html.Append("</tr>");
        }

        /// <summary>
        /// Efficiency is hits as an integer percent of queries, and 0 when there were no queries:
        /// 37 hits in 120 queries gives 3700 / 120 = 30. Occupancy is interned items as a percent
        /// of cache size, and 100 when the size is 0: 250 of 1000 gives 25. Nothing is written
        /// without a secondary cache.
        /// </summary>
        private void _displaySecondaryCacheStat(StringBuilder html)
        {
            if (_secCache != null)
            {
                long orderItemEfficiency;
                if (_secCache.OrderItemQueryCount == 0)
                    orderItemEfficiency = 0;
                else // warning cache eff should depend of hit...
                    orderItemEfficiency = (100 * _secCache.OrderItemHitCount / _secCache.OrderItemQueryCount);

                long orderItemOccupancy;
                if (_secCache.CacheSize == 0)
                    orderItemOccupancy = 100;
                else
                    orderItemOccupancy = 100 * _secCache.OrderItemInternedCount / _secCache.CacheSize;
                html.Append("OrderItemComputeCount\t: " + UbiDouble.Format(_secCache.OrderItemComputeCount, 0, null));
                html.Append("<br>");
                html.Append("OrderItemQueryCount\t: " + UbiDouble.Format(_secCache.OrderItemQueryCount, 0, null));
                html.Append("<br>");
                html.Append("OrderItemHitCount\t\t: " + UbiDouble.Format(_secCache.OrderItemHitCount, 0, null));
                html.Append("<br>");
                html.Append("orderItemEfficiency\t: " + UbiDouble.Format(orderItemEfficiency, 2, "%"));
                html.Append("<br>");
                html.Append("CacheSize\t\t\t\t: " + UbiDouble.Format(_secCache.CacheSize, 0, null));
                html.Append("<br>");
                html.Append("OrderItemInternedCount : " + UbiDouble.Format(_secCache.OrderItemInternedCount, 0, null));
                html.Append("<br>");
                html.Append("orderItemOccupancy\t\t: " + UbiDouble.Format(orderItemOccupancy, 2, "%"));
                html.Append("<br>");
            }
        }

        /// <summary>
        /// Writes one line per entry, with key and value HTML-encoded.
        /// </summary>
        private string _displayRequest(NameValueCollection nameValues)
        {
            var html = new StringBuilder(500);
            for (int i = 0; i < nameValues.Count; i++)
            {
                String key = nameValues.GetKey(i);
                String value = nameValues[i];
                html.Append("key=" + System.Net.WebUtility.HtmlEncode(key) + ",  value=" + System.Net.WebUtility.HtmlEncode(value) + "\r\n");
            }
            return html.ToString();
        }

        private string _formatString(object obj)
        {
            return obj.ToString();
        }

        /// <summary>
        /// Sessions use their short form; anything else falls back to ToString.
        /// </summary>
        private string _formatShortString(object obj)
        {
            if (obj is ValdazaSession)
                return ((ValdazaSession)obj).ToShortString();
            return obj.ToString();
        }

        /// <summary>
        /// Dumps a table under its own lock: the title, the entry count, the optional header, then
        /// one formatted value per key.
        /// </summary>
        private string _enumHash(string title, string header,
                                UbiHashtable hash,
                                _enumHashFormatDelegate formatDelegate)
        {
            lock (hash.SyncRoot)
            {
                StringBuilder html = new StringBuilder(500);

                html.Append("<pre>");

                html.Append("========================================\n");
                html.Append(title + "\n");
                html.Append("========================================\n");

                html.Append("\n\n");
                html.Append("" + "Total count:" + hash.Keys.Count);
                html.Append("\n\n");

                html.Append(header);
                html.Append("\n");

                var it = hash.Keys.GetEnumerator();
                while (it.MoveNext())
                {
                    object obj = hash[it.Current];
                    html.Append(formatDelegate(obj));
                    html.Append("\n");
                }
                html.Append("\n\n\n</pre>");
                return html.ToString();
            }
        }

        // Misc
        public void LogToStream(string st)
        {
        }

        /// <summary>
        /// Forces a collection first, so the memory report is printed right after it.
        /// </summary>
        public void _displayMemoryReport(string st)
        {
            UbiMemory.Collect();
            UbiMemory.DisplayMemoryReport(st);
        }

    }
}

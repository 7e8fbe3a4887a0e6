using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Tools.Config;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// A site served by the engine: its master (tag repository), its compile context, its folder
    /// and the values the host registered for it.
    /// </summary>
    public class ValdazaSite
    {
        private readonly ValdazaServer _server;
        private readonly UbiHashtable _redirectors = new UbiHashtable();
        private readonly UbiHashtable _globalValues = new UbiHashtable();

        public ValdazaSite(ValdazaServer server, string siteName)
        {
            _server = server;
            SiteName = siteName;
            SiteLock = new UbiLock(this, "site " + siteName);
            LoadPerso = true;
            ScriptVersion = -1;
            if (ValdazaEnvironment.CountersEnabled)
            {
                Counters = new ValdazaCounter(server.Counters);
                Counters.CreateObject(this);
            }
        }

        public string SiteName { get; }

        public string MasterKey { get; set; }

        /// <summary>
        /// The compile context of the site (shares the master's compiled structures).
        /// </summary>
        public ProgCompileContext ProgCompileContext { get; set; }

        public ValdazaResourceManager ResourceManager
        {
            get { return _server.GetResourceManager(MasterKey); }
        }

        /// <summary>
        /// Lock taken while the site is initialised, checked or cleaned.
        /// </summary>
        public UbiLock SiteLock { get; }

        public ValdazaCounter Counters { get; }

        /// <summary>
        /// True once the site is cleaned: pages still running for it stop refreshing.
        /// </summary>
        public bool IsDown { get; private set; }

        /// <summary>
        /// True when the site folder takes part in the resource lookup (site customisations).
        /// </summary>
        public bool LoadPerso { get; set; }

        /// <summary>
        /// Local folder of the site.
        /// </summary>
        public string SiteLocalPath { get; set; }

        /// <summary>
        /// Url of the site folder.
        /// </summary>
        public string SiteUrlPath { get; set; }

        public string LocalPath
        {
            get { return SiteLocalPath; }
        }

        public string UrlPath
        {
            get { return SiteUrlPath; }
        }

        /// <summary>
        /// Script version of the site's files the resources were last checked against.
        /// </summary>
        public int ScriptVersion { get; private set; }

        public void UpdateScriptVersion(int scriptVersion)
        {
            ScriptVersion = scriptVersion;
        }

        /// <summary>
        /// The data of the site changed: sessions reload their data sources.
        /// </summary>
        public void IncDatasourceVersion()
        {
            var fileManager = ResourceManager.FileManager;
            if (fileManager != null)
                fileManager.IncDataSourceVersion(SiteName);
        }

        /// <summary>
        /// Data source version of the master and of the site, joined.
        /// </summary>
        internal string DatasourceVersion
        {
            get
            {
                var fileManager = ResourceManager.FileManager;
                if (fileManager == null)
                    return "";
                return fileManager.GetDataSourceVersion("_global") + "." + fileManager.GetDataSourceVersion(SiteName);
            }
        }

        public ValdazaResource GetResource(string resType, string resName)
        {
            return ResourceManager.GetResource(resType, resName, SiteName);
        }

        //==============================================================
        // REDIRECTORS (friendly urls)
        //==============================================================
        /// <summary>
        /// The redirector for a standard or simplified action, or null.
        /// </summary>
        public ValdazaRedirector GetRedirector(string action)
        {
            if (action == null)
                return null;
            return (ValdazaRedirector)_redirectors[action];
        }

        //==============================================================
        // GLOBAL VALUES (registered by the host through MasterEventCB)
        //==============================================================
        public object GetGlobalValue(string name)
        {
            return _globalValues[name];
        }

        /// <summary>
        /// The host has registered the site's variables: the table is frozen.
        /// </summary>
        public void EndRegistration()
        {
            _globalValues.SetReadOnly();
        }

        /// <summary>
        /// The site is removed from the server.
        /// </summary>
        public void Clean()
        {
            IsDown = true;
            _redirectors.Clear();
            ProgCompileContext = null;
        }

        public override string ToString()
        {
            return "Site " + SiteName + " master=" + MasterKey + " path=" + SiteLocalPath + " url=" + SiteUrlPath + (IsDown ? " (down)" : "");
        }
    }
}

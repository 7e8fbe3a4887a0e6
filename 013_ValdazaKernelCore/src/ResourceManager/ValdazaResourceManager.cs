/*
 * Keeps a per-site cache of loaded resources, loads resource files through a parser or an optional
 * extender, and recompiles and reloads resources when script versions change. Lookups go through
 * GetResource, which first tries the cache without the manager lock and then again under it. When
 * the name carries a location prefix, it falls back to loading a chain resource. Change detection
 * starts in CheckState, which compares script versions reported by the file manager; with a
 * callback the work is queued for a background thread, otherwise it runs inline through
 * _checkState. _checkState runs orphan reconciliation, file reload, compilation-state verification
 * and Compile in that order. GetFileManager must have been called before LoadResourceFile or the
 * check-state passes, since they read the FileManager property, and CheckState treats a null one
 * as nothing to check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.IO;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Domains;
using System.Xml;

using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Tools.Cache;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Tools.Log;
using Valdaza.Kernel.Core.Operation;

namespace Valdaza.Kernel.Core.ResourceManager {
public sealed class ValdazaResourceManager {
  public static UbiCSharpObject.Domain DefaultDomain = new UbiCSharpObject.Domain (typeof (ValdazaResourceManager));
  /// <summary>
  /// Parser callback used by MakeLoad for a resource that lives in a non-chain file. The parser
  /// reports every resource header in the document, and only a header matching this resource's
  /// identifier and type updates it. Chain and include notifications are ignored.
  /// </summary>
  private class LoadResourceParserCB : ValdazaResourceParserCB {
    private readonly ValdazaResource _res;
    private readonly string _id;
    private readonly string _resType;
    private readonly bool _isChain;
    private readonly ValdazaResourceManager _rm;
    public LoadResourceParserCB (ValdazaResourceManager rm, ValdazaResource res, bool isChain) {
      _res = res;
      _rm = rm;
      _isChain = isChain;
      // Identifier and type are read once here, so matching uses the values the resource had when
      // the callback was built.
      _id = res.Identifier;
      _resType = res.ResourceType;
    }
    public void LocateChainResourceHeader (FileEntry resourceFile, string chain, string id, string resType, XmlNode elt, string language, string device, string version, string themeName, string themeColor) {
    }
    public void LocateInternalResourceHeader (string id, string resType, XmlNode elt, XmlNode eltRes, string language, string device, string version, string themeName, string themeColor) {
      // MakeLoad only builds this callback for non-chain files, so _isChain is false and the test
      // reduces to matching id and type. A document with several matching headers updates the
      // resource once per match.
      if (!_isChain && id.Equals (_id) && resType.Equals (_resType)) {
        _res.UpdateFromXmlNode (_rm, elt);
      }
    }
    public void LocateIncludeNode (FileEntry resourceFile, string fileName) {
    }
  }
  /// <summary>
  /// Passed to every UbiFile.LoadXmlDocument call in MakeLoad, so all XML documents loaded by this
  /// manager share one name table.
  /// </summary>
  public XmlNameTable NameTable {get;}
  public ValdazaResourceParser _parser;
  /// <summary>
  /// Guards _autoCountTable in UpdateAutoId and GetAutoId. Because it is separate from Lock, id
  /// allocation does not wait on cache work.
  /// </summary>
  private readonly UbiLock _autoCountLock = new UbiLock ();
  /// <summary>
  /// Manager lock over the resource cache. It is handed to the SiteHash at construction and taken
  /// for compile, cache misses, cache add and remove, Clean, the check-state passes and the debug
  /// dumps.
  /// </summary>
  public UbiLock Lock { get; } = new UbiLock ();
  private readonly SiteHash _resCache;
  /// <summary>
  /// Next auto-id number per element factory, indexed by the factory's InternalId and sized to the
  /// world's domain count. Slots hold boxed ints and start as null; GetAutoId reads null as 0 and
  /// UpdateAutoId reads it as -1. The table stays null if the domain count is zero at construction.
  /// </summary>
  private object[] _autoCountTable = null;
  /// <summary>
  /// Set of resource FullKeys already seen by CheckResourceUniq. It only exists when
  /// ValdazaEnvironment.CheckResourceId was on at construction.
  /// </summary>
  private readonly UbiHashtable _nameResourceCheck;
  /// <summary>
  /// Project path of the main file. CheckStateReloadResource forces MustBeLoad on for the entry
  /// with this path.
  /// </summary>
  private string _mainFile;
  private readonly IResourceManagerExtender _extender;
  private bool _disableCheckUniqId = false;
  //---------------------------------------------------------------------------
  public ValdazaResourceManager (ValdazaServer server, string masterKey) {
    // Lock is set by its property initialiser before this body runs, so the cache receives the
    // same lock object that the manager's methods take.
    _resCache = new SiteHash (Lock);
    // The extender and the loader monitor are looked up by name on the server and may be null.
    // Each use of them in this class checks for null first.
    _extender = (IResourceManagerExtender)server.GetEngineExtender ("ResourceManager");
    // The check-state stack, dictionary and lock must exist before the worker thread starts,
    // because its Run loop reads them straight away.
    _checkStateStack = new Stack<CheckStateInfo>();
    _checkStateDict = new Dictionary<string, bool>();
    _checkStateLck = new UbiLock();
    // One background worker per manager drains queued check-state requests for the manager's whole
    // lifetime.
    new CheckStateThread(this).Start();
    LoaderMonitor = (ValdazaLoaderMonitor)server.GetEngineExtender ("LoaderMonitor");
    // The uniqueness table is allocated only when id checking is on. CheckResourceUniq returns
    // early when the table is null.
    if (ValdazaEnvironment.CheckResourceId) {
      _nameResourceCheck = new UbiHashtable ();
    }
    if (ValdazaEnvironment.CountersEnabled) {
      Counters = new ValdazaCounter (server.Counters);
    }
    MasterKey = masterKey;
    Server = server;
    _parser = new ValdazaResourceParser (this);
    NameTable = new NameTable ();
    // _initAutoCountTable reads the domain count from the static ValdazaServer.Server, not from
    // the server argument.
    _initAutoCountTable ();
  }
  //---------------------------------------------------------------------------
  /**
   * Reinit all to be able to change Attributes set or initials values that depends
   * from the Attributes set using by the object
  */
  public void EndWorldDefinition () {
    // Reallocating the table drops every auto-id counter, so ids restart from 0 for each factory.
    // When the domain count is zero, the old table is kept unchanged.
    _initAutoCountTable ();
  }
  //---------------------------------------------------------------------------
  public void SetDisableCheckUniqId (bool disableCheckUniqId) {
    // While this is true, CheckResourceUniq records nothing and throws nothing.
    _disableCheckUniqId = disableCheckUniqId;
  }
  //---------------------------------------------------------------------------
  public ValdazaLoaderMonitor LoaderMonitor {get;}
  private void _initAutoCountTable () {
    // Factory InternalId values must stay below this count, because both auto-id methods index the
    // table with them directly.
    int c = ValdazaServer.Server.World.DomainCount;
    if (c == 0) {
      return;
    }
    _autoCountTable = new object [c];
  }
  //---------------------------------------------------------------------------
  public ValdazaResourceParser Parser {
    get { return _parser; }
  }
  //---------------------------------------------------------------------------
  public ValdazaServer Server {get;}
  /// <summary>
  /// Created lazily by GetFileManager and reset to null by Clean. CheckState reports no reload
  /// while it is null.
  /// </summary>
  public FileManager.FileManager FileManager { get; private set; }
  //----------------------------------------------------------------------------------------------------
  public string MainFile {
    set { _mainFile = value; }
  }
  //---------------------------------------------------------------------------
  public ValdazaCounter Counters {get;}
  /**
   * Identical to GetFileManager (localBase, urlBase, true);
   */
  public FileManager.FileManager GetFileManager (string localBase, string urlBase) {
    return GetFileManager (localBase, urlBase, true);
  }
  //---------------------------------------------------------------------------
  /**
   * Get the File loader associated with the ValdazaResourceManager
   * localBase, and urlBase, could not be known at cnstruction time
   * so they must be defined at the first call to GetFileManager (when the
   * server compute them). After it is an error to change theme names by
   * calling getFileManager with new values.
   * @param addPrefix if file and resource manager must decorate link with <language>/<serverName>/<family>/<version>
   */
  public FileManager.FileManager GetFileManager (string localBase, string urlBase, bool addPrefix) {
    // Only the first call's arguments take effect. Later calls return the existing manager and
    // ignore localBase, urlBase and addPrefix until Clean clears it.
    if (FileManager == null) {
      FileManager = new FileManager.FileManager (MasterKey, localBase, urlBase, "", addPrefix);
    }
    return FileManager;
  }
  //---------------------------------------------------------------------------
  public string MasterKey { get; }
  /// <summary>
  /// Last master script version seen by CheckState, taken from the "_global" entry. Clean resets it
  /// to 0, so the next CheckState reports a master change whenever the file manager reports a
  /// non-zero version.
  /// </summary>
  public int ScriptVersion { get; private set; }
  public bool IsLockAcquired { get { return Lock.IsAcquired; } }
  //----------------------------------------------------------------------------------------------------
  public void LoadResourceFile (string fileName, string siteName, bool maySendError) {
    // A top-level load starts with an empty table of loaded files.
    LoadResourceFile (fileName, siteName, maySendError, new UbiHashtable ());
  }
  //---------------------------------------------------------------------------
  public void EndInit () {
    // Both init hooks do nothing when no ResourceManager extender is registered.
    if (_extender != null) {
      _extender.Init (this);
    }
  }
  //---------------------------------------------------------------------------
  public void EndMasterInit () {
    if (_extender != null) {
      _extender.EndMasterInit ();
    }
  }
  //---------------------------------------------------------------------------
  /**
   * This function is the VALDAZA load function. loadResourceFile are the entry
   * function for VALDAZA. After it we resume with _parseDocumentNodeSongs and the non virtual
   * function _parseDocumentNode.
   * @param fileName name of the file to load it can be virtual (user/application)
   * @param site On wich VALDAZA site we load the file. null mean all site.
   */
  public void LoadResourceFile (string fileName, string siteName, bool maySendError, UbiHashtable loadFile) {
    // Returns the head of a linked list of file entries, which the loop walks through NextNode. If
    // nothing is found and maySendError is false, the loop does not run and the call returns
    // quietly.
    FileEntry fentry = FileManager.TryGetFileEntries(fileName, siteName);
    if (fentry == null) {
      if (maySendError) {
        throw new UbiException ("can't open file : " + fileName);
      }
    }
    // One localScripts table is shared by every entry of this call. loadFile comes from the caller
    // and can span several calls.
    UbiHashtable localScripts = new UbiHashtable();
    for (; fentry != null; fentry = (FileEntry)fentry.NextNode) {
      bool stop = false;
      // The extender is tried first. When it returns true, the default parser skips that entry.
      if (_extender != null) {
        stop = _extender.LoadResourcesFile (fentry, false, localScripts, loadFile, siteName);
      }
      if (!stop) {
        _parser.LoadResourcesFile (fentry, false, localScripts, loadFile, siteName);
      }
    }
  }
  //---------------------------------------------------------------------------
  /**
   * Do the compilation for the server
   */
  private bool _checkForSite (ProgCompileContext compileContext, string resSiteName) {
    // A resource belongs to the context's site when its site name equals the context's or is
    // "_global". For example, with context site "shop", resources of "shop" and "_global" pass and
    // "blog" fails. resSiteName must not be null.
    string siteName = compileContext.SiteName;
    if (resSiteName.Equals (siteName) || resSiteName.Equals ("_global")) {
      return true;
    }
    return false;
  }
  //---------------------------------------------------------------------------
  public void Compile (ProgCompileContext compileContext, bool mayBypassPostLoading) {
    // The banner is written even when compilation is then skipped.
    ValdazaServer.DisplayValdazaStateLn ("");
    ValdazaServer.DisplayValdazaStateLn ("============================================================");
    ValdazaServer.DisplayValdazaStateLn ("Compile resource for site:" + compileContext.SiteName);
    ValdazaServer.DisplayValdazaStateLn ("============================================================");
    ValdazaServer.DisplayValdazaStateLn ("");

    // Compilation is skipped only when precompile is disabled and the caller allows bypassing
    // post-loading. For example, PrecompileEnabled false with mayBypassPostLoading true returns
    // here; every other combination goes on to compile.
    if (!ValdazaEnvironment.PrecompileEnabled & mayBypassPostLoading) {
      return;
    }
    // Maps each BaseType to the list of resources of that base type that need compiling.
    UbiHashtable sort = new UbiHashtable ();

    string siteName = compileContext.SiteName;
    // The queue counter is raised before waiting for Lock and lowered once inside, so it counts
    // threads waiting. The total counter counts every acquisition, and the same pattern repeats at
    // each Lock in this class.
    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    // Sorting and compiling all run under Lock, so other compiles and cache-missing lookups wait
    // until this finishes.
    lock (Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      //-----------------------------------------------------
      // Sort resources
      //-----------------------------------------------------
      EntryEnumerator enumerator = _resCache.GetEntryEnumerator (siteName);
      while (enumerator.MoveNext ()) {
        ValdazaResource res = (ValdazaResource)enumerator.Current;
        if (_checkForSite (compileContext, res.SiteName)) {
          if (res.IsNeedCompilation && res.MayDoDirectPostLoad ()) {
            string baseType = res.BaseType;
            UbiArrayList list = (UbiArrayList)sort[baseType];
            if (list == null) {
              list = new UbiArrayList ();
              sort[baseType] = list;
            }
            list.Add (res);
          }

          res = (ValdazaResource)res.NextNode;
        }
      }

      // Buckets are compiled in this fixed order, from layouts to programs. Base types not named
      // in these calls are collected but not compiled by this method.
      _compile (sort, "ValdazaLayout", compileContext);
      _compile (sort, "ValdazaStyle", compileContext);
      _compile (sort, "ValdazaDictionary", compileContext);
      _compile (sort, "ValdazaMenu", compileContext);
      _compile (sort, "valdaza_page", compileContext);
      _compile (sort, "ValdazaProg", compileContext);
    }
  }
  //---------------------------------------------------------------------------
  private void _compile (UbiHashtable sort, string baseType, ProgCompileContext compileContext) {
    // When the loader monitor is present, it is notified before each resource. EnsureLoad then
    // applies any delayed XML so the resource compiles with its full content.
    UbiArrayList toCompile = (UbiArrayList)sort[baseType];
    if (toCompile == null) {
      return;
    }
    foreach (ValdazaResource res in toCompile) {
      if (LoaderMonitor != null) {
        LoaderMonitor.CompileResource (res.Identifier);
      }
      EnsureLoad (res);
      res.Compile (compileContext, false);
    }
  }
  //---------------------------------------------------------------------------
  public ValdazaResource GetResource (string resType, string resName, string siteName) {
    return GetResource (resType, resName, siteName, true);
  }
  //---------------------------------------------------------------------------
  /**
   * Get a resource given it type, name and website (YES it is the right order)
   * resource Name may have the # form
   * siteName could be null or "_global".
   * @return ValdazaResource or null if it can't be found
   */
  public ValdazaResource GetResource (string resType, string resName, string siteName, bool searchExternal) {
    // A name may begin with a location prefix recognised by ValdazaResourceLocator. The prefix is
    // stripped for the cache key and kept in resLoc for an external load. For example, a prefix P
    // followed by "menu1" is looked up under "menu1".
    string newResName = resName;
    string resLoc = ValdazaResourceLocator.GetResourceLocation (resName);
    string newresType = resType;

    if (resLoc != null) {
      newResName = UbiString.SubString (newResName, resLoc.Length);
    }

    ValdazaResource res = null;
    // Empty names, the literal "null" and a null type all return null before the cache is touched.
    if (string.IsNullOrEmpty (newResName) || newResName.Equals ("null") || (newresType == null)) {
      return null;
    }

    string key = ValdazaResourceDescriptor.MakeKey (newresType, newResName);
    // The first lookup runs without Lock. A hit returns at once; a miss or any exception falls
    // through to the locked lookup.
    try {
      res = (ValdazaResource)_resCache.GetObject (key, siteName);
      if (res != null) {
        return res;
      }
    } catch (Exception) {
    }
    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    lock (Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      // The lookup is repeated under Lock, so a resource added by another thread since the
      // unlocked read is found here rather than loaded again.
      res = (ValdazaResource)_resCache.GetObject (key, siteName);
      if (res == null) {
        // If the name had no location prefix, resLoc is null and null is returned.
        if (resLoc == null || resLoc.Equals (ValdazaResourceStrings.RESOURCE_INTERNAL) || !searchExternal) {
          return null;
        }

        // we need to improve performance when rebuilding server problem
        // when loading function library
        // lets replace server._server by ValdazaServer.Server in LoadChainResources
        // anyway
        res = _parser.LoadChainResources (null, resLoc + newResName, newResName, newresType, null, false, null, siteName, null, null, null, null, null, new UbiHashtable ());
      }

      // The chain load's result may itself be null, and this method does not add it to the cache.
      return res;
    }
  }
  //---------------------------------------------------------------------------
  /*
   * This method load the resource if and only if the LazyLoading technique is used.
   * That means the listener XSD extended descriptions. This function is executed
   * everytime because DelayLoad flag will be verified in MakeLoad
   */
  public void EnsureLoad (ValdazaResource res) {
    // Only resources still flagged DelayLoad reach MakeLoad. MakeLoad clears the flag after a
    // successful update, so later calls return here.
    if (!res.DelayLoad) {
      return;
    }
    MakeLoad (res);
  }
  //---------------------------------------------------------------------------
  public bool ShouldLoad (ValdazaResource res, string siteName) {
    // Decides whether MakeLoad may apply XML, depending on whether the file belongs to the global
    // scope or to a site.
    bool isMasterReadOnly = Server.IsMasterReadOnly;
    bool fullMasterOverload = Server.FullMasterOverload;
    if (siteName == null || siteName.Equals ("_global")) {
      //-----------------------------------------------------------------------
      // init, precompil, or refresh
      //-----------------------------------------------------------------------
      if (isMasterReadOnly) {
        // With a read-only master, loading is allowed for a never-loaded resource, or for one
        // loaded once that is still delay-loaded. For example, LoadCount 1 with DelayLoad false
        // returns false, and LoadCount 2 returns false; a writable master allows every global
        // load.
        if (res.LoadCount == 0) {
          return true;
        }
        if (res.LoadCount == 1 && res.DelayLoad) {
          return true;
        }
      // we can reload and increment LoadCount more than 1 if res not in readonly and delayLoad
      } else {
        return true;
      }
    } else {
      //-----------------------------------------------------------------------
      // initdev, with compilation in mind or refresh
      //-----------------------------------------------------------------------
      if (fullMasterOverload) {
        // Site files load when the server allows full master overload or the resource reports
        // itself production-overloadable. Otherwise the result is false.
        return true;
      }
      if (res.IsProductionOverloadable ()) {
        return true;
      }
    }
    return false;
  }
  //---------------------------------------------------------------------------
  public void MakeLoad (ValdazaResource res) {
    // res.FileEntry must be set; its LocalPath is the XML file that is read.
    FileEntry fentry = res.FileEntry;
    string fPath = fentry.LocalPath;

    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull) {
      UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::MakeLoad : " + fPath);
    }
    // The resource's own lock is taken, not the manager Lock, and ShouldLoad is evaluated inside
    // it using the file entry's site name.
    lock (res.Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      if (!ShouldLoad (res, fentry.SiteName)) {
        return;
      }

      try {
        XmlDocument docXml = UbiFile.LoadXmlDocument(fPath, NameTable);
        if (Counters != null) {
          Counters.DoGlobalEvent (ValdazaCounter.EVT_LOAD_XML_FILE);
        }
        UbiValdazaPerfMonitor.IncrementLoadXmlFile(fentry.SiteName);
        ValdazaServer.DisplayValdazaStateLn ("");
        ValdazaServer.DisplayValdazaStateLn ("do a delay load resource : " + res.FullKey);
        if (LoaderMonitor != null) {
          LoaderMonitor.DelayLoadResource (res.Identifier + " " + res.VariantString);
        }

        // The file is not a chain resource. So this is the file
        if (!fentry.IsChainResource) {
          // For a non-chain file the whole document is parsed, and the callback picks out the
          // header matching this resource. For a chain file the document's root element is applied
          // to the resource directly.
          ValdazaResourceManager.LoadResourceParserCB cb = new LoadResourceParserCB(this, res, fentry.IsChainResource);
          _parser.ParseDocumentNode(fentry, docXml, cb);
        } else {
          res.UpdateFromXmlNode(this, docXml.DocumentElement);
        }

        // Cached state is invalidated and DelayLoad cleared only after the update succeeds. On an
        // exception the flag stays set, so a later EnsureLoad tries again.
        res.InvalidateCache();
        res.DelayLoad = false;
        return;
      } catch (Exception ex) {
        // Any exception from loading, parsing or updating is rethrown wrapped together with the
        // file path.
        throw new UbiException(ex, "error whle loading VALDAZA file : " + fPath);
      }
    }
  }
  //---------------------------------------------------------------------------
  internal ValdazaResource GetExactMatchResource (ValdazaResourceDescriptor desc) {
    // Looks up the cached head for the descriptor without any external load. It then walks the
    // NextNode chain under Lock for the entry whose VariantKey equals the descriptor's, and
    // returns null if none matches.
    string siteName = desc.SiteName;
    string name = desc.Name;
    string type = desc.Type;
    string variantKey = desc.VariantKey;

    ValdazaResource res = GetResource (type, name, siteName, false);
    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    lock (Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      while (res != null) {
        if (res.VariantKey.Equals (variantKey)) {
          return res;
        }
        res = (ValdazaResource)res.NextNode;
      }
    }
    return null;
  }
  //---------------------------------------------------------------------------
  /**
   * This function add a resource manually to the cache. Normally a resource is
   * automatically inserrted to the cache when the Id and siteName of the resource
   * are known or when the Id is set or at load time. For the library loader, the
   * resource must be added manually on this event.
   */
  public void AddResourceToCache (ValdazaResource resource) {
    // Key, site and variant are read before taking the lock. The variant key only appears in the
    // trace line.
    string key = resource.Key;
    string siteName = resource.SiteName;
    string variantKey = resource.VariantKey;

    ValdazaServer.DisplayValdazaStateLn ("add resource to cache:" + key + "  " + variantKey);

    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    lock (Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      _resCache.AddObject (key, siteName, resource);
    }
  }
  //---------------------------------------------------------------------------
  /**
   * i.e.: Used in REC (basil migration) or elsewehere
   */
  public void RemoveResourceFromCache (ValdazaResource resource) {
    // CheckStateReconciliateOrphane uses this to drop resources whose file has disappeared. The
    // resource object is passed to the cache together with its key and site.
    string key = resource.Key;
    string siteName = resource.SiteName;
    string variantKey = resource.VariantKey;

    ValdazaServer.DisplayValdazaStateLn ("add resource to cache:" + key + "  " + variantKey);

    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    lock (Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      _resCache.RemoveObject (key, siteName, resource);
    }
  }
  //---------------------------------------------------------------------------
  public void UpdateAutoId (string name, ValdazaElement elt) {
    // The factory is read before the null-name check, so elt must have a factory even when name is
    // null. This keeps the counter ahead of numbers already used in explicit names.
    int internalId = elt.GetFactory().InternalId;
    string baseType = elt.BaseType;
    if (name == null) {
      return;
    }
    // For example, with a baseType of "ValdazaMenu", the name "ValdazaMenu12" gives val 12 and the counter
    // becomes 13. A name that does not parse gives -1 and changes nothing.
    if (name.StartsWith (baseType)) {
      // Names that do not start with the base type are parsed whole, so a plain "7" also moves the
      // counter to 8 when it was lower.
      name = name.Substring (baseType.Length);
    }
    int val = UbiInteger.Parse (name, -1);
    if (val == -1) {
      return;
    }
    int count = -1;
    lock (_autoCountLock.SyncRoot) {
      object cobj = this._autoCountTable [internalId];
      if (cobj == null) {
        count = -1;
      } else {
        count = (int)cobj;
      }
      // The counter only ever rises. For example, a stored 13 with the name "ValdazaMenu5" stays
      // 13, while an empty slot read as -1 takes any parsed value of 0 or more, plus one.
      if (val >= count) {
        this._autoCountTable [internalId] = val + 1;
      }
    }
  }
  //---------------------------------------------------------------------------
  public string GetAutoId (ValdazaElement elt) {
    // The counter is kept per factory InternalId, but the returned id is prefixed with the
    // element's BaseType. The read and the bump happen under one lock, so concurrent callers for
    // the same factory get distinct numbers.
    int internalId = elt.GetFactory().InternalId;
    string baseType = elt.BaseType;
    //-----------------------------------------------------------------------
    // if it has been modified, var it up
    //-----------------------------------------------------------------------
    int count = 0;
    lock (_autoCountLock.SyncRoot) {
      object cobj = this._autoCountTable [internalId];
      if (cobj == null) {
        count = 0;
      } else {
        count = (int)cobj;
      }
      // The value read here is returned, and the stored counter moves on by one. For example, an
      // empty slot gives "ValdazaMenu0" and stores 1.
      this._autoCountTable [internalId] = count + 1;
    }

    return (baseType + count);
  }
  //---------------------------------------------------------------------------
  public void CheckResourceUniq (ValdazaResource res) {
    // Checking is off when the environment flag is off, when the table was never created, or after
    // SetDisableCheckUniqId(true).
    if (!ValdazaEnvironment.CheckResourceId) {
      return;
    }
    if (_nameResourceCheck == null) {
      return;
    }
    if (_disableCheckUniqId) {
      return;
    }

    string fullname = res.FullKey;
    lock (_nameResourceCheck.SyncRoot) {
      // A repeated FullKey throws only while the resource's LoadCount is 0 or 1. From LoadCount 2
      // upward the repeat is accepted as a reload, and in both cases the key is recorded.
      if (_nameResourceCheck[fullname] != null) {
        if (res.LoadCount <= 1) {
          throw new UbiException ("Resource are not uniq : " + fullname);
        }
      }
      _nameResourceCheck[fullname] = UbiBoolean.True;
    }
  }
  //---------------------------------------------------------------------------
  public void Clean () {
    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    lock (Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      // The script version, file manager, resource cache and uniqueness table are reset under
      // Lock. The auto-id counters are reallocated after the lock is released.
      ScriptVersion = 0;
      if (FileManager != null) {
        FileManager.CleanAll ();
        // With FileManager null, GetFileManager must be called again before loading, and
        // CheckState reports no reload until then.
        FileManager = null;
      }

      _resCache.Clear ();

      if (ValdazaEnvironment.CheckResourceId) {
        lock (_nameResourceCheck.SyncRoot) {
          if (ValdazaEnvironment.CheckResourceId && _nameResourceCheck != null) {
            _nameResourceCheck.Clear ();
          }
        }
      }
    }

    _initAutoCountTable ();
  }
  //---------------------------------------------------------------------------
  private readonly Stack<CheckStateInfo> _checkStateStack;
  /// <summary>
  /// Holds the site names whose request is queued or running, so each site has at most one pending
  /// request until the worker finishes it.
  /// </summary>
  private readonly Dictionary<string, bool> _checkStateDict;
  /// <summary>
  /// Guards both _checkStateStack and _checkStateDict.
  /// </summary>
  private readonly UbiLock _checkStateLck;
  /// <summary>
  /// Receives the outcome of a check: reloadDone tells whether any resource or file was reloaded,
  /// ex carries a failure, and parameters come back as the caller passed them.
  /// </summary>
  public delegate void CheckStateDelegate (string siteName, ValdazaSession session, string masterKey, bool reloadDone, System.Exception ex, object[] parameters);
  /// <summary>
  /// Snapshot of one CheckState call, including the change flags computed at call time, so
  /// _checkState can run later on the worker with the same inputs.
  /// </summary>
  private class CheckStateInfo {
    internal CheckStateInfo (ValdazaSite site, string siteName, ValdazaSession session, string masterKey, ProgCompileContext progCompileContext, bool mayBypassPostLoading, bool hasScriptChanged, bool hasMasterScriptChanged, CheckStateDelegate checkStateDelegate, object[] parameters) {
      Site = site;
      SiteName = siteName;
      ProgCompileContext = progCompileContext;
      MasterKey = masterKey;
      Session = session;
      MayBypassPostLoading = mayBypassPostLoading;
      HasScriptChanged = hasScriptChanged;
      HasMasterScriptChanged = hasMasterScriptChanged;
      CheckStateDelegate = checkStateDelegate;
      Parameters = parameters;
    }
    internal ValdazaSite Site {get;}
    internal string SiteName {get;}
    internal CheckStateDelegate CheckStateDelegate {get;}
    internal ProgCompileContext ProgCompileContext {get;}
    internal bool MayBypassPostLoading {get;}
    internal bool HasMasterScriptChanged {get;}
    internal bool HasScriptChanged {get;}
    internal string MasterKey {get;}
    internal ValdazaSession Session {get;}
    internal object[] Parameters {get;}
  }
  private class CheckStateThread : UbiThread
  {
    private ValdazaResourceManager _mng;
    internal CheckStateThread (ValdazaResourceManager mng) : base("Valdaza Check State") {
      _mng = mng;
    }
    /// <summary>
    /// Pops one request at a time under _checkStateLck and runs it outside that lock, so CheckState
    /// can keep queueing while a check runs. When the stack is empty, it sleeps before polling
    /// again.
    /// </summary>
    public override void Run () {
      while (true) {
        CheckStateInfo itm = null;
        lock (_mng._checkStateLck) {
          if (_mng._checkStateStack.Count > 0) {
            itm = _mng._checkStateStack.Pop();
          }
        }
        if (itm != null) {
          _mng._checkState(itm);
          lock (_mng._checkStateLck) {
            // Removing the site after _checkState returns allows the next change for that site to
            // be queued.
            _mng._checkStateDict.Remove (itm.SiteName);
          }
        } else {
          UbiCore.Sleep(10000);
        }
      }
    }
  }
  /// <summary>
  /// Detects script version changes for the master and, when a site is given, for that site, then
  /// queues or runs the reload work. With a callback the result arrives through it later; without
  /// one the work runs on the caller's thread and nothing is reported.
  /// </summary>
  public void CheckState (ValdazaSite site, string siteName, ValdazaSession session, string masterKey, ProgCompileContext progCompileContext, bool mayBypassPostLoading, CheckStateDelegate checkStateDelegate, object[] parameters) {
    try {
      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull) {
        UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::CheckState : " + siteName);
      }
      UbiValdazaPerfMonitor.IncrementCheckState();

      ValdazaServer.DisplayValdazaStateLn ("");
      ValdazaServer.DisplayValdazaStateLn ("============================================================");
      ValdazaServer.DisplayValdazaStateLn ("CheckState");
      ValdazaServer.DisplayValdazaStateLn ("============================================================");
      ValdazaServer.DisplayValdazaStateLn ("");

      // Fist check if the application is up to date. If not we are in a logic
      // error. The application must do an Application goback before a call to CheckState.
      if (FileManager == null) {
        // Still we can be in a state where an "Application goback" is possible
        // at this time still available.
        if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull) {
          UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::CheckState, fileManager=null : " + siteName);
        }
        // Without a file manager there are no versions to compare, so the callback is told that no
        // reload happened.
        if (checkStateDelegate != null) {
          checkStateDelegate (siteName, session, masterKey, false, null, parameters);
        }
        return;
      }

      bool hasScriptChanged = false;
      bool hasMasterScriptChanged = false;

      UbiValdazaPerfMonitor.IncrementResLockQueue();
      UbiValdazaPerfMonitor.IncrementResLockTotalCount();
      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull) {
        UbiLog.DataLog ("VALDAZA", "rm::CheckState, taking _resLock, site=" + siteName);
      }
      lock (Lock) {
        UbiValdazaPerfMonitor.DecrementResLockQueue();
        // Compares the master version from the file manager's "_global" entry with the last one
        // seen, then stores it. For example, stored 3 and current 4 gives true and stores 4; the
        // next call compares 4 with 4 and gives false.
        int mScriptVersionNo = FileManager.GetScriptVersion ("_global");
        hasMasterScriptChanged = (ScriptVersion != mScriptVersionNo);
        ScriptVersion = mScriptVersionNo;
      }
      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull) {
        UbiLog.DataLog ("VALDAZA", "rm::CheckState, free _resLock, site=" + siteName);
      }

      // keep a variable with siteName, site still available
      // Make a check to know if the resource "site" must be re-loaded.
      if (site != null) {

        if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull) {
          UbiLog.DataLog ("VALDAZA", "rm::CheckState, take site.SiteLock, site=" + siteName);
        }
        // Under the site's lock, siteName is replaced by the site's own name, and the site's
        // script version is compared and stored the same way.
        lock (site.SiteLock) {
          siteName = site.SiteName;
          int scriptVersionNo = FileManager.GetScriptVersion (siteName);
          hasScriptChanged = (site.ScriptVersion != scriptVersionNo);
          site.UpdateScriptVersion (scriptVersionNo);
        }
        if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull) {
          UbiLog.DataLog ("VALDAZA", "rm::CheckState, free site.SiteLock, site=" + siteName);
        }
      }

      // Even for an empty site, we always update, because of live change
      if (!hasMasterScriptChanged && !hasScriptChanged) {
        if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelFull) {
          UbiLog.DataLog ("VALDAZA", "rm::CheckState, No Change detect, site=" + siteName);
        }

        ValdazaServer.DisplayValdazaStateLn ("====> No change !!!!");
        if (checkStateDelegate != null) {
          checkStateDelegate (siteName, session, masterKey, false, null, parameters);
        }
        return;
      }
      // A request without a site is keyed as "_global", so master-only requests share one slot in
      // the pending dictionary.
      if (string.IsNullOrEmpty (siteName)) {
        siteName = "_global";
      }
      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean) {
        UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::CheckStatePushRequest (Change Detect): " + siteName + "  hasMasterScriptChanged=" + hasMasterScriptChanged + "  hasSiteScriptChanged=" + hasScriptChanged);
      }
      // With a callback, the request is pushed only if its site has nothing pending. A duplicate
      // is dropped without calling its callback, although the versions read above have already
      // been stored.
      if (checkStateDelegate != null) {
        lock (_checkStateLck) {
          if (!_checkStateDict.ContainsKey(siteName)) {
            _checkStateDict[siteName] = true;
            _checkStateStack.Push(new CheckStateInfo(site, siteName, session, masterKey, progCompileContext, mayBypassPostLoading,
              hasScriptChanged, hasMasterScriptChanged, checkStateDelegate, parameters));
          }
        }
      } else {
        // Without a callback, the full check runs synchronously on this thread.
        _checkState(new CheckStateInfo(site, siteName, session, masterKey, progCompileContext, mayBypassPostLoading,
          hasScriptChanged, hasMasterScriptChanged, checkStateDelegate, parameters));
      }
    } catch (Exception ex) {
      // Exceptions raised during detection go to the callback when one is given and are not
      // propagated.
      if (checkStateDelegate != null) {
        checkStateDelegate (siteName, session, masterKey, false, ex, parameters);
      }
    }
  }
  /// <summary>
  /// Runs the reload pipeline for one request: orphan reconciliation and file reload, then, only if
  /// something was reloaded, verification, compile-cache invalidation and Compile, and finally the
  /// callback.
  /// </summary>
  private void _checkState (CheckStateInfo ckInfo) {
    try {
      bool reloadDone = false;
      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean) {
        UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest (Change Detect) : " + ckInfo.SiteName);
      }
      UbiValdazaPerfMonitor.IncrementCheckStateChangeDetect();

      //-----------------------------------------------------------------------
      // Now we call the function
      //-----------------------------------------------------------------------
      UbiHashtable resourceReload = new UbiHashtable ();
      UbiHashtable fileReload = new UbiHashtable ();

      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean) {
        UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass1 (ReconciliateOrphane) : " + ckInfo.SiteName);
      }
      CheckStateReconciliateOrphane (ckInfo.ProgCompileContext, resourceReload);
      if (!resourceReload.IsEmpty) {
        reloadDone = true;
      }
      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean) {
        UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass2 (CheckStateReloadResource) : " + ckInfo.SiteName);
      }
      CheckStateReloadResource (ckInfo.ProgCompileContext, resourceReload, fileReload);
      if (!resourceReload.IsEmpty) {
        reloadDone = true;
      }
      if (!fileReload.IsEmpty) {
        reloadDone = true;
      }

      // When neither pass recorded anything, compilation is skipped and the callback gets
      // reloadDone false.
      if (!reloadDone) {
        if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMin) {
          UbiLog.DataLog ("VALDAZA", "rm::CheckState, CheckStateReloadResource no reload !, site=" + ckInfo.SiteName);
        }
        if (ckInfo.CheckStateDelegate != null) {
          ckInfo.CheckStateDelegate (ckInfo.SiteName, ckInfo.Session, ckInfo.MasterKey, reloadDone, null, ckInfo.Parameters);
        }
        return;
      }
      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean) {
        UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass3 (VerifyCompilationState) : " + ckInfo.SiteName);
      }
      CheckStateVerifyCompilationState (ckInfo.ProgCompileContext, resourceReload);
      // The compile cache is invalidated only when a script version changed at CheckState time,
      // not merely because files were reloaded.
      if (ckInfo.HasMasterScriptChanged || ckInfo.HasScriptChanged) {
        Server.InvalidateCompileCache (MasterKey);
      }
      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean) {
        UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass4 (Compile) : " + ckInfo.SiteName);
      }
      Compile (ckInfo.ProgCompileContext, ckInfo.MayBypassPostLoading);

      if (ckInfo.CheckStateDelegate != null) {
        ckInfo.CheckStateDelegate (ckInfo.SiteName, ckInfo.Session, ckInfo.MasterKey, reloadDone, null, ckInfo.Parameters);
      }

      if (ValdazaEnvironment.CheckStateDebug >= ValdazaEnvironment.CheckStateLevelMean) {
        UbiLog.DataLog ("VALDAZA", "ValdazaResourceManager::CheckStatePopRequest Pass5 (End Check) : " + ckInfo.SiteName);
      }
    } catch (Exception ex) {
      UbiLog.Exception(ex);
      // A failure in any pass is logged and reported with reloadDone false, even if earlier passes
      // had already reloaded resources.
      if (ckInfo.CheckStateDelegate != null) {
        ckInfo.CheckStateDelegate (ckInfo.SiteName, ckInfo.Session, ckInfo.MasterKey, false, ex, ckInfo.Parameters);
      }
    }
  }
  //----------------------------------------------------------------------------
  /**
   * For state less reset them all for each new request, for stated
   * just the one with state change
   */
  public void CheckStateReconciliateOrphane (ProgCompileContext progCompileContext, UbiHashtable reloadResource) {
    ValdazaServer.DisplayValdazaStateLn ("");
    ValdazaServer.DisplayValdazaStateLn ("============================================================");
    ValdazaServer.DisplayValdazaStateLn ("CheckStateReconciliateOrphane");
    ValdazaServer.DisplayValdazaStateLn ("============================================================");
    ValdazaServer.DisplayValdazaStateLn ("");
    UbiArrayList restoreTemps = new UbiArrayList();
    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    // CompileContextExtender should be initialized correctly with or without
    // states
    ICompileContextExtender compileContextExtender = Server.GetCompileContextExtender ("prog");
    lock (Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      EntryEnumerator list = _resCache.GetEntryEnumerator (progCompileContext.SiteName);
      while (list.MoveNext ()) {
        ValdazaResource res = (ValdazaResource)list.Current;
        if (_checkForSite (progCompileContext, res.SiteName)) {

          // reset compilation state
          ValdazaBaseOperation compileOperation = compileContextExtender.AllocOperation (progCompileContext, "ResetVerifyCompilationState", null);
          res.PropagateOperation (compileOperation, null);
          // Test for substitution we must be sure that all component to reset
          // there compilation state, but if there is subistitution this error can be
          // misleading.

          FileEntry fEntry = res.FileEntry;
          if (fEntry != null) {
            FileEntry realEntry = FileManager.GetFileEntryFromPath (fEntry.LocalPath);

            // A resource whose path the file manager no longer knows is marked for removal,
            // recorded in reloadResource under its identifier, and queued for removal after the
            // loop.
            if (realEntry == null) {
              res.MarkForRemoval ();
              restoreTemps.Add (res);
              reloadResource[res.Identifier] = res;
            } else {
              // When the file manager holds a different entry object for the same path, that entry
              // takes the old entry's state and the resource is repointed to it.
              if (fEntry != realEntry) {
                // This allow a bette backward and forward compatibility with site
                // on production where the update, update the file but the load state
                // in RM is still old
                realEntry.UpdateFrom (fEntry);
                res.FileEntry = realEntry;
              }
            }
          }
        }
      }
    }

    // Removal runs after the enumeration finishes, so the cache is not changed while it is being
    // enumerated. Each removal takes Lock again.
    IEnumerator enumerator = restoreTemps.GetEnumerator ();
    while (enumerator.MoveNext ()) {
      this.RemoveResourceFromCache((ValdazaResource)enumerator.Current);
    }
  }

  //-----------------------------------------------------------------------------
  public void CheckStateReloadResource (ProgCompileContext compileContext, UbiHashtable loadResource, UbiHashtable loadFile) {
    ValdazaServer.DisplayValdazaStateLn ("");
    ValdazaServer.DisplayValdazaStateLn ("============================================================");
    ValdazaServer.DisplayValdazaStateLn ("CheckStateReloadResource");
    ValdazaServer.DisplayValdazaStateLn ("============================================================");
    ValdazaServer.DisplayValdazaStateLn ("");

    // Collects the context's file entries that must load and need a reload while holding the file
    // manager's lock, then reloads each one after releasing it.
    string siteName = compileContext.SiteName;
    UbiArrayList toReload = new UbiArrayList();
    lock (FileManager.Lock) {
      //-----------------------------------------------------------------------
      // Locate the entry to reload
      //-----------------------------------------------------------------------

      EntryEnumerator enumFileEntry = FileManager.GetEntryEnumerator(siteName);
      while (enumFileEntry.MoveNext ()) {
        FileEntry fentry = (FileEntry)enumFileEntry.Current;

        // Any entry whose project path contains ".htm" anywhere is skipped.
        if (fentry.ProjectPath.IndexOf (".htm") >= 0) {
          continue;
        }

        // The main file is forced to MustBeLoad before the site filter, so this happens even when
        // it belongs to another site.
        if (fentry.ProjectPath.Equals (_mainFile)) {
          fentry.MustBeLoad = true;
        }

        // In site check state be sure to reload compile
        // only the script of the site. This assume that
        // _global will be reload by the master.
        if (_checkForSite (compileContext, fentry.SiteName)) {
          // Entries not yet marked MustBeLoad get the flag recomputed by the file manager.
          if (!fentry.MustBeLoad) {
            FileManager.UpdateMustBeLoadFlag (null, fentry);
          }
          // An entry is picked only when MustBeLoad and NeedsReload are both set and it is not a
          // fresh clone.
          if (fentry.MustBeLoad && fentry.NeedsReload && !fentry.IsFreshClone) {
            toReload.Add (fentry);
          }
        }
      }
    }
    //------------------------------------------------------------------------
    // For each files to reload
    //------------------------------------------------------------------------
    foreach (FileEntry fentry in toReload) {
      // Reloading runs after the file manager's lock is released, so parsing does not hold it.
      _doReload (fentry, compileContext, loadResource, loadFile);
    }
  }
  //---------------------------------------------------------------------------
  private void _doReload (FileEntry fentry, ProgCompileContext compileContext, UbiHashtable loadResource, UbiHashtable loadFile) {
    ValdazaServer.DisplayValdazaStateLn ("Make a reload for :" + fentry);

    // A freshly saved entry is consumed here: both flags are cleared and nothing is parsed, so
    // only a later change triggers a reload.
    if (fentry.IsFreshSave) {
      fentry.IsFreshSave = false;
      fentry.NeedsReload = false;
      return;
    }

    // isReload is false only on the entry's first load, and the parser receives it.
    bool isReload = !fentry.IsFirstLoad;
    ValdazaResource firstResDescr = fentry.ChainResource;

    // The file is a chain resource an only 1 resource has changed
    // it is that resource we must reload after a save for example
    if (fentry.IsChainResource && firstResDescr != null) {
      try {
        // Reloads just the entry's recorded chain resource, using its chain, id, type, language,
        // device, version and theme.
        firstResDescr = _parser.LoadChainResource (fentry, firstResDescr.Chain, firstResDescr.Identifier, firstResDescr.ResourceType, null, isReload, firstResDescr.Language,
          firstResDescr.Device, firstResDescr.Version, firstResDescr.ThemeName, firstResDescr.ThemeColor, loadFile);
      } catch (Exception e) {
        // Outside design mode a load failure propagates. In design mode it becomes a
        // corrupt-resource warning, and the previous descriptor is processed below in place of a
        // new one.
        if (!UbiCore.IsDesignMode) {
          throw e;
        }
        Server.EventHandler.Warning (ResourceLocalizedStringsBase.ERR_RESOURCE_CORRUPT_TITLE, string.Format(ResourceLocalizedStringsBase.ERR_RESOURCE_CORRUPT, fentry.LocalPath));
      }

      if (firstResDescr != null) {
        firstResDescr.FileEntry = fentry;
        // Only a resource on its first load, with LoadCount 1, is added to the cache and reported
        // to the monitor; a higher LoadCount skips this.
        if (firstResDescr.LoadCount == 1) {
          AddResourceToCache (firstResDescr);
          if (LoaderMonitor != null) {
            LoaderMonitor.LoadResource (firstResDescr.Identifier + " " + firstResDescr.VariantString);
          }
        }

        string id = firstResDescr.Identifier;
        if (id != null) {
          // Recorded by identifier, so the later VerifyCompilationState pass receives it among the
          // reloaded resources.
          loadResource[id] = firstResDescr;
        }
      }
    // The file we have just save is not a chain resource
    } else {
      // A non-chain file is parsed in full with the same tables.
      _parser.LoadResourcesFile (fentry, isReload, loadResource, loadFile, compileContext.SiteName);
    }
    // NeedsReload is cleared only when loading did not throw, so a file whose load failed is
    // picked again by the next check.
    fentry.NeedsReload = false;
  }
  //-----------------------------------------------------------------------------
  /**
   * This function at the end of the check state ois in charge of calling
   * the operation balsed method VerifyCompilationState. This method will transform
   * mustBeVerified boolean parameter of the MustBeCompiled for ValdazaResource.
   * These flag will be enable only if the object are re load. For example if we save
   * an XML file that file will reload trought LoadXml adding modified objects
   * to reloadResource hashtable. In fact all resources reloaded fall in this category
   */
  public void CheckStateVerifyCompilationState (ProgCompileContext progCompileContext, UbiHashtable reloadResource) {
    ValdazaServer.DisplayValdazaStateLn ("");
    ValdazaServer.DisplayValdazaStateLn ("============================================================");
    ValdazaServer.DisplayValdazaStateLn ("CheckStateVerifyCompilationState");
    ValdazaServer.DisplayValdazaStateLn ("============================================================");
    ValdazaServer.DisplayValdazaStateLn ("");

    // A VerifyCompilationState operation carrying the reloaded-resource table is sent to each
    // resource of the site or the global scope. Each result's NeedCompilation is OR-ed into
    // needComp, which goes to the state trace.
    bool needComp = false;

    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();

    lock (Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      EntryEnumerator e = _resCache.GetEntryEnumerator(progCompileContext.SiteName);
      while (e.MoveNext ()) {
        ValdazaResource res = (ValdazaResource)e.Current;
        try {
          if (!_checkForSite (progCompileContext, res.SiteName)) {
            continue;
          }
          // Create a verify operation and departure it to all resource
          ValdazaBaseOperation verifyOperation = Server.GetCompileContextExtender ("prog").AllocOperation(progCompileContext, "VerifyCompilationState", reloadResource);
          CompilationStateResult csr = new CompilationStateResult ();
          res.PropagateOperation (verifyOperation, csr);

          needComp |= csr.NeedCompilation;
        } catch (Exception ex) {
          // The first failing resource ends the pass with an exception naming its identifier, and
          // the lock statement releases Lock.
          throw new UbiException (ex, "error in CheckStateVerifyCompilationState for : " + res.Identifier);
        }
      }
    }

    ValdazaServer.DisplayValdazaStateLn ("res:" + needComp);
  }
  //----------------------------------------------------------------------------
  /***
   * This function is use to display the content of the cache.
   * Mainly to be able to see trapes
   */
  public string ToDebugString () {
    // Produces a short-mode dump of the whole cache across all sites.
    LogHelper log = new LogHelper(4);
    ToString(true, log);
    return log.ToString();
  }
  //---------------------------------------------------------------------------
  public void ToString (bool shortMode, LogHelper log) {
    // In full mode each entry prints its key, variant, resource detail and file entry; in short
    // mode only the indented resource summary is printed.
    log.AppendLn ("Resource Manager Cache:");
    log.NewLine ();
    log.NewLine ();
    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    lock (Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      EntryEnumerator e = _resCache.EntryEnumerator;
      while (e.MoveNext ()) {
        ValdazaResource res = (ValdazaResource)e.Current;
        if (!shortMode) {
          log.AppendLn (res.Key);
        }
        if (!shortMode) {
          log.AppendLn ("variant :" + res.VariantKey);
          log.IncIndent ();
          res.ToString (shortMode, log);
          log.DecIndent ();
          log.NewLine ();

          log.IncIndent ();
          // Full mode needs every cached resource to have a FileEntry.
          res.FileEntry.ToString (shortMode, log);
          log.DecIndent ();
          log.NewLine ();
          log.NewLine ();
        } else {
          log.IncIndent ();
          res.ToString (shortMode, log);
          log.DecIndent ();
        }
      }
    }
  }
  //---------------------------------------------------------------------------
  public void DisplayResource(ValdazaSite site, ProgCompileContext compileContext) {
    // Runs only when DisplayState is on. For each resource factory it scans the whole cache and
    // prints one row per resource of that type.
    if (!ValdazaEnvironment.DisplayState) {
      return;
    }
    IEnumerator enumerator = this.Server.World.ResourceFactories.GetEnumerator();
    while (enumerator.MoveNext()) {
      string resType = ((ValdazaResourceFactory)enumerator.Current).ResourceName;
      ValdazaServer.DisplayValdazaStateLn("");
      ValdazaServer.DisplayValdazaStateLn("");
      ValdazaServer.DisplayValdazaStateLn("==============================================================");
      ValdazaServer.DisplayValdazaStateLn("Resource of type : " + resType);
      ValdazaServer.DisplayValdazaStateLn("==============================================================");
      UbiValdazaPerfMonitor.IncrementResLockQueue();
      UbiValdazaPerfMonitor.IncrementResLockTotalCount();
      // Lock is taken once per resource type, so other threads can use the cache between types.
      lock (Lock) {
        UbiValdazaPerfMonitor.DecrementResLockQueue();
        int count = 0;
        int countc = 0;
        EntryEnumerator cache = _resCache.EntryEnumerator;
        while (cache.MoveNext()) {
          ValdazaResource res = (ValdazaResource)cache.Current;
          if (res.ResourceType.Equals(resType)) {
            // count counts every resource of the type and countc only those not needing
            // compilation. For example, five menus of which two still need compiling print 5 and
            // 3.
            if (!res.IsNeedCompilation) {
              countc++;
            }
            StringBuilder sb = new StringBuilder();
            // Each row holds the compiled flag and the identifier, plus source, line and character
            // when a file position is known.
            sb.Append("\t" + !res.IsNeedCompilation);
            sb.Append("\t" + res.Identifier);

            ValdazaFilePosition fpos = res.FilePosition;

            if (fpos != null) {
              sb.Append("\t" + fpos.Source);
              sb.Append("\t" + fpos.LineNumber);
              sb.Append("\t" + fpos.CharNumber);
            }

            ValdazaServer.DisplayValdazaState(sb.ToString());

            count++;
          }
        }
        ValdazaServer.DisplayValdazaStateLn("");
        ValdazaServer.DisplayValdazaStateLn("");
        ValdazaServer.DisplayValdazaStateLn("Count is  : " + count);
        ValdazaServer.DisplayValdazaStateLn("CountC is : " + countc);
        ValdazaServer.DisplayValdazaStateLn("");
        ValdazaServer.DisplayValdazaStateLn("");
        ValdazaServer.DisplayValdazaStateLn("");
        ValdazaServer.DisplayValdazaStateLn("");
      }
    }
  }
  //---------------------------------------------------------------------------
  /**
   * Return an array with two element the current variant of the object and
   * filtered list of version of the object
   *
   * @param res may be null
   */
  public object[] GetResourceVariant(string resourceType, string resourceName, string siteName, ValdazaSession session, string visualizedVersion) {
    // Returns null when the key has no entry for the site. Otherwise it returns the pair from
    // _getFilteredResourceVariants: the session's current variant and a table of variants by short
    // variant key.
    string key = ValdazaResourceDescriptor.MakeKey(resourceType, resourceName);
    // This read is made without Lock. If it finds no entry, null is returned.
    SiteEntry siteEntry = _resCache.GetSiteEntry (key, siteName);
    if (siteEntry == null) {
      return null;
    }
    return _getFilteredResourceVariants(session, visualizedVersion, siteEntry);
  }
  //---------------------------------------------------------------------------
  public UbiHashtable GetResourceTableForSite(ValdazaSession session, string siteName, string version2Load) {
    // For every resource enumerated for the site, it rebuilds a key from the session-evaluated
    // name or id and stores that key's filtered variants. Variants sharing a key recompute and
    // overwrite the same slot.
    UbiHashtable ht = new UbiHashtable();
    UbiValdazaPerfMonitor.IncrementResLockQueue();
    UbiValdazaPerfMonitor.IncrementResLockTotalCount();
    lock(Lock) {
      UbiValdazaPerfMonitor.DecrementResLockQueue();
      EntryEnumerator enumerator = _resCache.GetEntryEnumerator(siteName);
      while (enumerator.MoveNext()) {
        ValdazaResource res = (ValdazaResource)enumerator.Current;
        string resName = res.GetNameOrId(session.EvalContext);
        string key = new ValdazaResourceDescriptor(res.ResourceType, resName).Key;
        SiteEntry siteEntry = _resCache.GetSiteEntry(key, siteName);
        if (siteEntry != null) {
          object[] resAr = _getFilteredResourceVariants(session, version2Load, siteEntry);
          if (resAr != null) {
            ht[key] = resAr;
          }
        }
      }
      return ht;
    }
  }
  //---------------------------------------------------------------------------
  /**
   * Find the variant to laod for the resource filtered by variant and
   * parameters
   */
  private object[] _getFilteredResourceVariants(ValdazaSession session, string version2Load, SiteEntry siteEntry) {
    // A site entry's variants form a ring starting at firstNode. The walk stops when it returns to
    // firstNode or reaches a null link, and design-time-filtered variants are skipped.
    UbiLinkedNode ptr = siteEntry.firstNode;
    bool stop = false;
    string resName = null;
    UbiHashtable ht = new UbiHashtable();
    while (ptr != null && !stop) {
      ValdazaResource res = (ValdazaResource)ptr;
      string shortKey = res.ShortVariantKey;
      if (resName == null) {
        resName = res.GetNameOrId(session.EvalContext);
      }

      if (!res.IsDesignTimeFiltered()) {
        string resVersion = res.ValdazaResourceDescriptor.VersionSecKey;
        // One resource is kept per short variant key. For example, with version2Load "v2": v1 then
        // v2 keeps v2; v2 then v1 keeps v2; no version then v2 keeps v2; v1 then an unversioned
        // one keeps the unversioned one.
        ValdazaResource currentHt = (ValdazaResource)ht[shortKey];
        if (currentHt != null) {
          string currentHtVersion = currentHt.VersionSecKey;
          // Then, version of current element is different from null
          if (currentHtVersion != null && !currentHtVersion.Equals(version2Load)) {
            ht[shortKey] = res;
          } else if (currentHtVersion==null && resVersion!=null && resVersion.Equals(version2Load)) {
            ht[shortKey] = res;
          }
        } else {
          ht[shortKey] = res;
        }
      }

      ptr = ptr.NextNode;
      if (ptr == siteEntry.firstNode) {
        stop = true;
      }
    }

    // Returns null when every variant was filtered out. Otherwise element 0 is the session's
    // current variant of the ring head and element 1 is the table.
    if (ht.Count > 0) {
      ValdazaResource current = (ValdazaResource)siteEntry.firstNode;
      ValdazaResource cv = (ValdazaResource)ValdazaSession.GetCurrentVariant(session, current, true);

      object[] res = new object[2];
      res[0] = cv;
      res[1] = ht;
      return res;
    }

    return null;
  }
  //---------------------------------------------------------------------------
  public void RemoveResourceForSite(string siteName) {
  }
  //---------------------------------------------------------------------------
  public EntryEnumerator ResourceEnumerator {
    // Enumerates entries across all sites; ToString and DisplayResource walk this same enumeration
    // while holding Lock.
    get { return _resCache.EntryEnumerator; }
  }
  //---------------------------------------------------------------------------
  public EntryEnumerator GetResourceEnumerator (bool threadSafe) {
    return _resCache.GetEntryEnumerator (threadSafe);
  }
  //---------------------------------------------------------------------------
  public EntryEnumerator GetResourceEnumerator (string siteName) {
    // Site-filtered enumeration, the form that Compile and the check-state passes use while
    // holding Lock.
    return _resCache.GetEntryEnumerator (siteName);
  }
  //---------------------------------------------------------------------------
  public EntryEnumerator GetResourceEnumerator (string siteName, bool threadSafe) {
    return _resCache.GetEntryEnumerator (siteName, threadSafe);
  }
  //-----------------------------------------------------------------------------
  public void CreateObject (ValdazaElement elt) {
    // Counts element creation only when counters were enabled at construction.
    if (Counters != null) {
      Counters.CreateObject (elt);
    }
  }
}
}

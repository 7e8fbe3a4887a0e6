using System;
using System.Collections;
using System.Globalization;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Core.Variable;
using Valdaza.Kernel.Tools.Config;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Http;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// The session of one user on one site: its page, section, language and theme (the session
    /// properties), its variables, the sub-session contexts of the links it rendered, and the
    /// request protocol: read the request, run its actions, render the page.
    /// </summary>
    public class ValdazaSession : ISession, UbiCustomizableSelector
    {
        /// <summary>
        /// Columns of ToShortString: site, sessionKey, section, createTick, create, actionTick,
        /// action, Device.
        /// </summary>
        public static string SessionFormater = "{0,-15} {1,-40} {2,-20} {3,12} {4,-20} {5,12} {6,-40} {7,-8}";

        private const string DEFAULT_PAGE = "index";
        private const string PAGE = "Page";
        private const string SECTION = "Section";
        private const string OLD_SECTION = "OldSection";
        private const string DEVICE = "Device";

        // session properties (page, section, language, theme...), names compared without case
        private Hashtable _properties = _newProperties();
        private readonly UbiStack _savedContexts = new UbiStack();
        private readonly UbiCustomizableProvider _variants = new UbiCustomizableProvider();
        private readonly UbiHashtable _fileEntries = new UbiHashtable();
        private readonly UbiHashtable _scriptInserted = new UbiHashtable();
        private readonly UbiHashtable _subSections = new UbiHashtable();
        private readonly UbiHashtable _formElementMap = new UbiHashtable();
        private readonly UbiHashtable _formContainers = new UbiHashtable();
        private readonly UbiHashtable _objectKeys = new UbiHashtable();
        private readonly UbiHashtable _boundObjects = new UbiHashtable();
        private readonly UbiArrayList _ajaxAlwaysRefresh = new UbiArrayList();
        private readonly UbiHashtable _variableManagers = new UbiHashtable();
        private UbiHashtable _contexts = new UbiHashtable();
        private UbiHashtable _previousContexts = new UbiHashtable();
        private UbiHashtable _extenders;
        private string _extendersDevice;
        private ValdazaSubSessionContext _openContext;
        private string _userAgent;
        private string _lastDatasourceVersion;
        private int _nextKey;
        private bool _actionRunning;
        private readonly int _createTick = Environment.TickCount;
        private readonly DateTime _create = DateTime.Now;
        private int _actionTick;
        private string _lastAction;

        public ValdazaSession(ValdazaSite site)
        {
            Site = site;
            RenderingLock = new UbiLock(this, "rendering");
            StateManager = new StateManager();
            AjaxSupport = true;
            NbItemsByPage = 10;
        }

        //==============================================================
        // IDENTITY
        //==============================================================
        public ValdazaSite Site { get; private set; }

        public string Key { get; set; }

        public bool IsInit { get; set; }

        public bool IsAuthorized { get; set; }

        /// <summary>
        /// Message shown instead of the pages when the session is not authorized.
        /// </summary>
        public UbiStringResourceDelegate AuthorizedMessage { get; set; }

        /// <summary>
        /// Held while a request of the session is processed.
        /// </summary>
        public UbiLock RenderingLock { get; }

        public ValdazaCounter Counters { get; private set; }

        public ProgEvalContext EvalContext { get; private set; }

        public ProgCompileContext CompileContext
        {
            get { return Site == null ? null : Site.ProgCompileContext; }
        }

        public StateManager StateManager { get; private set; }

        /// <summary>
        /// Connector of the request being processed.
        /// </summary>
        public ValdazaConnector ValdazaConnector { get; private set; }

        public RenderingContext RenderingContext { get; private set; }

        public RenderingContext LastRenderingContext { get; private set; }

        /// <summary>
        /// Site error to show in the page of this request (set by the server before the request).
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Error shown in the global error slot of the page.
        /// </summary>
        public string ErrorMessage { get; set; }

        public UbiErrorContainer FormErrors { get; private set; } = new UbiErrorContainer();

        /// <summary>
        /// Form posted by the current request.
        /// </summary>
        public ValdazaBindingContainerObject CurrentBindingObj { get; private set; }

        public DeviceCaps DeviceCapabilities { get; private set; }

        public bool AjaxSupport { get; set; }

        public int NbItemsByPage { get; set; }

        /// <summary>
        /// (Re)starts the session on a site.
        /// </summary>
        public void InitSession(ValdazaSite site)
        {
            if (Counters != null)
                Counters.RemoveObject(this);
            Site = site;
            _properties = _newProperties();
            _variants.Invalidate();
            _fileEntries.Clear();
            _contexts.Clear();
            _previousContexts.Clear();
            _openContext = null;
            _extenders = null;
            _variableManagers.Clear();
            StateManager = new StateManager();
            EvalContext = new ProgEvalContext(this);
            DeviceCapabilities = new DeviceCaps();
            _userAgent = null;
            if (ValdazaEnvironment.CountersEnabled)
            {
                Counters = new ValdazaCounter(site.Counters);
                Counters.CreateObject(this);
            }
            IsInit = true;
        }

        //==============================================================
        // SESSION PROPERTIES
        //==============================================================
        private static Hashtable _newProperties()
        {
            var properties = new Hashtable(StringComparer.OrdinalIgnoreCase);
            properties[ValdazaResourceStrings.VERSIONSECKEY] = "work";
            return properties;
        }

        /// <summary>
        /// A session property ("Page", "Section", "Language", "ThemeName"...), also read by the
        /// variant selection under the resource attribute names ("language", "themeName"...).
        /// </summary>
        public string GetProperties(string name, object selectorParam)
        {
            if (name.Equals(ValdazaResourceStrings.SITENAME, StringComparison.OrdinalIgnoreCase))
                return Site == null ? null : Site.SiteName;
            if (name.Equals(DEVICE, StringComparison.OrdinalIgnoreCase))
                return Device;
            return (string)_properties[name];
        }

        /// <summary>
        /// Sets a session property; a new page clears the section, a new section keeps the old
        /// one as OldSection.
        /// </summary>
        public void SetProperties(string name, string value)
        {
            if (name.Equals(PAGE, StringComparison.OrdinalIgnoreCase) && value != (string)_properties[PAGE])
            {
                _properties[OLD_SECTION] = _properties[SECTION];
                _properties.Remove(SECTION);
            }
            else if (name.Equals(SECTION, StringComparison.OrdinalIgnoreCase))
            {
                _properties[OLD_SECTION] = _properties[SECTION];
            }
            if (value == null)
                _properties.Remove(name);
            else
                _properties[name] = value;
            _variants.Invalidate();
        }

        public string CurrentPageName
        {
            get { return (string)_properties[PAGE]; }
            set { SetProperties(PAGE, value); }
        }

        public string CurrentSection
        {
            get { return (string)_properties[SECTION]; }
        }

        public string Language
        {
            get { return (string)_properties[ValdazaResourceStrings.LANGUAGE]; }
        }

        public string LanguageCountry
        {
            get { return (string)_properties[ValdazaResourceStrings.LANGUAGE_COUNTRY]; }
        }

        public string ThemeName
        {
            get { return (string)_properties[ValdazaResourceStrings.THEME_NAME]; }
            set { SetProperties(ValdazaResourceStrings.THEME_NAME, value); }
        }

        public string ThemeColor
        {
            get { return (string)_properties[ValdazaResourceStrings.THEME_COLOR]; }
            set { SetProperties(ValdazaResourceStrings.THEME_COLOR, value); }
        }

        /// <summary>
        /// Version key of the site files the session uses ("work" unless the host changes it).
        /// </summary>
        public string CurrentVersionSecKey
        {
            get { return (string)_properties[ValdazaResourceStrings.VERSIONSECKEY]; }
        }

        /// <summary>
        /// Output device of the current rendering ("html", "pdf"...).
        /// </summary>
        public string Device { get; private set; } = "html";

        /// <summary>
        /// Shows the hidden elements (session property Debug set to true).
        /// </summary>
        public bool HiddenFlag
        {
            get { return "true".Equals((string)_properties["Debug"], StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Locale for a language chosen by the user ("fr", "fr_FR", "fr-FR"), else for the first
        /// known language of an Accept-Language header; null when neither gives one.
        /// </summary>
        public static UbiLocale InitLanguage(string language, string acceptLanguage)
        {
            var locale = _toLocale(language);
            if (locale == null && acceptLanguage != null)
            {
                foreach (string entry in acceptLanguage.Split(','))
                {
                    locale = _toLocale(entry.Split(';')[0]);
                    if (locale != null)
                        break;
                }
            }
            return locale;
        }

        private static UbiLocale _toLocale(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string[] parts = name.Trim().Replace('_', '-').Split('-');
            var locale = new UbiLocale(parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[1].ToUpperInvariant() : null);
            try
            {
                locale.GetCulture();
                return locale;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        //==============================================================
        // DEVICE
        //==============================================================
        /// <summary>
        /// Capabilities of a user agent, or of a device name ("html", "pdf"...).
        /// </summary>
        public void LoadDeviceCaps(string userAgent)
        {
            if (userAgent == _userAgent)
                return;
            var caps = new DeviceCaps();
            caps.LoadCapabilities(userAgent);
            DeviceCapabilities = caps;
            _userAgent = userAgent;
        }

        /// <summary>
        /// Opens a rendering context for a sub device (between PushContext and PopContext).
        /// </summary>
        public void InitSubDeviceContext(string subDevice)
        {
            _setDevice(subDevice);
            _allocRenderingContext();
        }

        private void _setDevice(string device)
        {
            if (device != null && device != Device)
            {
                Device = device;
                _variants.Invalidate();
            }
        }

        //==============================================================
        // CONTEXT STACK (mail, sub device)
        //==============================================================
        /// <summary>
        /// Saves the request state; PopContext restores it.
        /// </summary>
        public void PushContext()
        {
            _savedContexts.Push(new object[]
            {
                _properties.Clone(), Device, DeviceCapabilities, _userAgent, RenderingContext, ValdazaConnector, _openContext, FormErrors
            });
        }

        public void PopContext()
        {
            var saved = (object[])_savedContexts.Pop();
            _properties = (Hashtable)saved[0];
            _setDevice((string)saved[1]);
            DeviceCapabilities = (DeviceCaps)saved[2];
            _userAgent = (string)saved[3];
            RenderingContext = (RenderingContext)saved[4];
            ValdazaConnector = (ValdazaConnector)saved[5];
            _openContext = (ValdazaSubSessionContext)saved[6];
            FormErrors = (UbiErrorContainer)saved[7];
            _variants.Invalidate();
            if (RenderingContext != null)
                EvalContext.RenderingContext = RenderingContext;
        }

        //==============================================================
        // REQUEST PROTOCOL
        //==============================================================
        /// <summary>
        /// Processes a request: reads its sub-session context and actions, runs them, renders the
        /// page (or the part the context asks for) to the connector.
        /// </summary>
        public void ProcessRequest(ValdazaConnector req)
        {
            InitRequestProcessing(req);
            try
            {
                if (!IsAuthorized)
                {
                    req.Write(ValdazaServer.Server.MkError(AuthorizedMessage == null ? "" : AuthorizedMessage(), "", req));
                    return;
                }
                DispatchRequestAction(req);
                if (req.IsRedirected)
                    return;
                if (string.IsNullOrEmpty(CurrentPageName))
                    _properties[PAGE] = DEFAULT_PAGE;
                var page = GetPage(CurrentPageName);
                if (page == null)
                    throw new UbiException("page not found : " + CurrentPageName);
                RenderPage(page);
            }
            finally
            {
                _endRequest();
            }
        }

        /// <summary>
        /// Starts a request: connector, device, language, session extenders and the sub-session
        /// context the request comes with.
        /// </summary>
        public void InitRequestProcessing(ValdazaConnector req)
        {
            ValdazaConnector = req;
            _setDevice(req.Device);
            ErrorMessage = Message;
            Message = null;
            FormErrors = new UbiErrorContainer();
            CurrentBindingObj = null;
            if (Language == null)
            {
                var locale = InitLanguage(req.ReadCookie("navigation2", "locale", null), req.AcceptLanguage);
                if (locale != null)
                {
                    string[] parts = locale.CompatibilityName.Split('-');
                    _properties[ValdazaResourceStrings.LANGUAGE] = parts[0];
                    if (parts.Length > 1)
                        _properties[ValdazaResourceStrings.LANGUAGE_COUNTRY] = parts[1];
                    _variants.Invalidate();
                }
            }
            if (_extenders == null || _extendersDevice != Device)
                _loadExtenders();
            foreach (ISessionExtender ext in _extenders.Values)
                ext.BeginRequest();
            lock (_variableManagers.SyncRoot)
            {
                foreach (VariableManager manager in _variableManagers.Values)
                    manager.UpdateThread();
            }

            string contextKey = req.StringArg("__valdaza_contextKey", null);
            var context = contextKey == null ? null : _lookupContext(contextKey);
            if (context != null)
            {
                var actionContext = (ValdazaSubSessionActionContext)ValdazaSubSessionContext.GetSessionContext(context, typeof(ValdazaSubSessionActionContext));
                if (actionContext != null)
                    actionContext.Override(this, CompileContext, EvalContext, req);
            }
            else
            {
                context = ValdazaSubSessionActionContext.InitDefaultSubSessionActionContext(this, CompileContext, EvalContext, req);
            }
            _openContext = context;
            for (var ctx = _openContext; ctx != null; ctx = ctx.ChainedContext)
                ctx.InitRequestProcessing(this, req);
        }

        /// <summary>
        /// Runs what the request asks: the page and section of the link, the contexts' own work,
        /// the posted form and the actions.
        /// </summary>
        public void DispatchRequestAction(ValdazaConnector req)
        {
            if (_openContext == null)
                return;
            if (!string.IsNullOrEmpty(_openContext.CurrentPage))
                SetProperties(PAGE, _openContext.CurrentPage);
            if (!string.IsNullOrEmpty(_openContext.CurrentSection))
                SetProperties(SECTION, _openContext.CurrentSection);

            for (var ctx = _openContext; ctx != null; ctx = ctx.ChainedContext)
            {
                var ajaxContext = ctx as ValdazaSubSessionAjaxContext;
                if (ajaxContext != null)
                {
                    foreach (string[] refresh in _ajaxAlwaysRefresh)
                    {
                        if (!ajaxContext.ContainsElement(refresh[1]))
                            ajaxContext.AddLimiter(refresh[0], refresh[1]);
                    }
                }
                ctx.DispatchRequestAction(this, req);
                if (ctx.ForceSection != null)
                    SetProperties(SECTION, ctx.ForceSection);
            }

            var actionContext = (ValdazaSubSessionActionContext)ValdazaSubSessionContext.GetSessionContext(_openContext, typeof(ValdazaSubSessionActionContext));
            if (actionContext == null)
                return;
            if (actionContext.BindingObj != null && !_bindForm(actionContext, req))
                return;
            string hook = GetProperties(ValdazaResourceStrings.BeforeActionHook, null);
            if (!string.IsNullOrEmpty(hook) && actionContext.ActionCount > 0)
                _runAction(hook, null);
            for (int i = 0; i < actionContext.ActionCount; i++)
            {
                string action = actionContext.GetAction(i);
                if (!string.IsNullOrEmpty(action) && !action.Equals("$"))
                    _runAction(action, actionContext.ThisObj);
            }
        }

        /// <summary>
        /// Checks the posted values against the form's rules and puts them into the form's object;
        /// false when they have errors.
        /// </summary>
        private bool _bindForm(ValdazaSubSessionActionContext actionContext, ValdazaConnector req)
        {
            var form = actionContext.BindingObj;
            CurrentBindingObj = form;
            var container = new BaseFormContainer(EvalContext, form.BindingObject);
            container.InitFromRequest(req);
            if (actionContext.ValidateConstraints != null)
                container.ValidateBaseConstraints(EvalContext, FormErrors, actionContext.ValidateConstraints);
            container.InitToInstance(form, FormErrors, _formElementMap, actionContext.ThisMap);
            string key = form.GetNameOrId(EvalContext) + "#" + _hash(form.BindingObject);
            if (FormErrors.IsAccepted())
            {
                _formContainers.Remove(key);
                return true;
            }
            _formContainers[key] = container;
            return false;
        }

        private void _runAction(string action, object thisObj)
        {
            _actionRunning = true;
            _lastAction = action;
            _actionTick = Environment.TickCount;
            if (thisObj != null)
                EvalContext.PushThis(thisObj);
            try
            {
                EvalContext.GetValue(CompileContext.Compile(action));
            }
            catch (Exception ex)
            {
                UbiLog.Exception(ex);
                ErrorMessage = ValdazaServer.GetExceptionBuffer(ex);
            }
            finally
            {
                if (thisObj != null)
                    EvalContext.PopThis();
                _actionRunning = false;
            }
        }

        /// <summary>
        /// Renders a page, or the part the open context generates, to the connector.
        /// </summary>
        public void RenderPage(ValdazaResource page)
        {
            var ctx = _allocRenderingContext();
            ctx.MainResource = page;
            ctx.OutputContext = _outputContext();
            if (ctx.OutputContext == null)
            {
                // a new page: the links of the page before last are forgotten
                _previousContexts = _contexts;
                _contexts = new UbiHashtable();
                _scriptInserted.Clear();
                if (CurrentPageName != null)
                    StateManager.Init(this, CurrentPageName);
            }
            ctx.BeginRender();
            if (ctx.OutputContext != null)
                ctx.OutputContext.GenerateOutput(ctx);
            else
                ctx.RenderEngine.RenderMainResource(ctx, page);
            ctx.EndRender();
            ctx.Canvas.Flush(ValdazaConnector);
            LastRenderingContext = ctx;
            _lastDatasourceVersion = Site.DatasourceVersion;
        }

        private ValdazaSubSessionContext _outputContext()
        {
            for (var ctx = _openContext; ctx != null; ctx = ctx.ChainedContext)
            {
                if (ctx.SupportOutputGeneration())
                    return ctx;
            }
            return null;
        }

        private RenderingContext _allocRenderingContext()
        {
            var ctx = ValdazaServer.Server.RenderEngine.AllocRenderingContext(Device, Site.ResourceManager.FileManager);
            ctx.Session = this;
            ctx.Site = Site;
            ctx.ValdazaConnector = ValdazaConnector;
            ctx.DeviceName = Device;
            ctx.DeviceCapabilities = DeviceCapabilities;
            ctx.InitSubContext();
            EvalContext.RenderingContext = ctx;
            RenderingContext = ctx;
            return ctx;
        }

        private void _endRequest()
        {
            if (_extenders != null)
            {
                foreach (ISessionExtender ext in _extenders.Values)
                    ext.EndRequest();
            }
        }

        /// <summary>
        /// True when the data of the site changed since the last page of the session.
        /// </summary>
        public bool NeedReloadDatasource
        {
            get { return _lastDatasourceVersion != null && _lastDatasourceVersion != Site.DatasourceVersion; }
        }

        /// <summary>
        /// True when no action of the session is running.
        /// </summary>
        public bool IsAsyncActionComplete
        {
            get { return !_actionRunning; }
        }

        public ValdazaSubSessionAsyncContext AsyncContext
        {
            get { return (ValdazaSubSessionAsyncContext)GetOpenContext(typeof(ValdazaSubSessionAsyncContext), false); }
        }

        /// <summary>
        /// Urls are simplified (friendly urls) for the contexts of this request.
        /// </summary>
        public bool SimplifyUrlState
        {
            get { return ValdazaEnvironment.NewUrlMode && (_openContext == null || _openContext.CanSimplifies); }
        }

        //==============================================================
        // SUB-SESSION CONTEXTS
        //==============================================================
        /// <summary>
        /// The open context of the given type (any when null); with create, a new one is opened.
        /// </summary>
        public ValdazaSubSessionContext GetOpenContext(Type type, bool create)
        {
            var ctx = ValdazaSubSessionContext.GetSessionContext(_openContext, type);
            if (ctx == null && create && type != null)
            {
                ctx = (ValdazaSubSessionContext)Activator.CreateInstance(type);
                ctx.ChainedContext = _openContext;
                _openContext = ctx;
            }
            return ctx;
        }

        public bool HasOpenContext()
        {
            return _openContext != null;
        }

        public bool mayNeedResetState()
        {
            for (var ctx = _openContext; ctx != null; ctx = ctx.ChainedContext)
            {
                if (ctx.MayNeedResetState())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps a context for a link of the page; the request of the link brings back the key.
        /// </summary>
        public string RegisterSessionContext(ValdazaSubSessionContext subCtx)
        {
            lock (_contexts.SyncRoot)
            {
                if (subCtx.Key == null)
                    subCtx.Key = "c" + (++_nextKey);
                _contexts[subCtx.Key] = subCtx;
                return subCtx.Key;
            }
        }

        private ValdazaSubSessionContext _lookupContext(string key)
        {
            lock (_contexts.SyncRoot)
            {
                return (ValdazaSubSessionContext)(_contexts[key] ?? _previousContexts[key]);
            }
        }

        /// <summary>
        /// Records in a link's context the current page and section and, when asked, the open
        /// contexts that carry over to the next request.
        /// </summary>
        public void FillValdazaSubSessionContext(ValdazaSubSessionContext subCtx, bool includeChainedContext)
        {
            if (subCtx.CurrentPage == null)
                subCtx.CurrentPage = CurrentPageName;
            if (subCtx.CurrentSection == null)
                subCtx.CurrentSection = CurrentSection;
            if (!includeChainedContext)
                return;
            var last = subCtx;
            while (last.ChainedContext != null)
                last = last.ChainedContext;
            for (var ctx = _openContext; ctx != null; ctx = ctx.ChainedContext)
            {
                if (ctx.MayChained() && ctx != last && ValdazaSubSessionContext.GetSessionContext(subCtx, ctx.GetType()) == null)
                {
                    last.ChainedContext = ctx;
                    break;
                }
            }
        }

        /// <summary>
        /// Records in an ajax context the page and section it refreshes.
        /// </summary>
        public void FillAjaxContext(ValdazaSubSessionAjaxContext ajaxContext)
        {
            ajaxContext.CurrentPage = CurrentPageName;
            ajaxContext.CurrentSection = CurrentSection;
        }

        /// <summary>
        /// An element refreshed by every ajax request of the session.
        /// </summary>
        public void AddAjaxAlwaysRefresh(string resourceName, string elementName)
        {
            foreach (string[] refresh in _ajaxAlwaysRefresh)
            {
                if (refresh[0] == resourceName && refresh[1] == elementName)
                    return;
            }
            _ajaxAlwaysRefresh.Add(new[] { resourceName, elementName });
        }

        //==============================================================
        // RESOURCES
        //==============================================================
        /// <summary>
        /// Variant of a resource or file chosen for the session (its site, language, device...).
        /// </summary>
        public static object GetCurrentVariant(ValdazaSession session, UbiCustomizable firstVariant)
        {
            return GetCurrentVariant(session, firstVariant, false);
        }

        /// <summary>
        /// With noCache, the variant is chosen again instead of taken from the session's cache.
        /// </summary>
        public static object GetCurrentVariant(ValdazaSession session, UbiCustomizable firstVariant, bool noCache)
        {
            if (session == null)
                return firstVariant;
            if (noCache)
                return UbiCustomizableManager.Instance.GetCurrentVariant(session, firstVariant, null);
            return session._variants.GetCurrentVariant(session, firstVariant, null);
        }

        public ValdazaResource GetResource(string resType, string resName)
        {
            return (ValdazaResource)GetCurrentVariant(this, CompileContext.GetResource(resType, resName));
        }

        public ValdazaResource GetPage(string pageName)
        {
            return GetResource(ValdazaResourceStrings.PAGE_RESOURCE, pageName);
        }

        public FileEntry GetFileEntry(string searchName)
        {
            return (FileEntry)_fileEntries[searchName];
        }

        public void SetFileEntry(string searchName, FileEntry fileEntry)
        {
            _fileEntries[searchName] = fileEntry;
        }

        /// <summary>
        /// Forgets the files found for the session (they may have been rewritten).
        /// </summary>
        public void CleanDirtyFile()
        {
            _fileEntries.Clear();
        }

        public void SetScriptInserted(string scriptName)
        {
            _scriptInserted[scriptName] = UbiBoolean.True;
        }

        public void ResetScriptInserted(string scriptName)
        {
            _scriptInserted.Remove(scriptName);
        }

        public bool GetScriptInserted(string scriptName)
        {
            return _scriptInserted[scriptName] != null;
        }

        public string GetSubSection(string name)
        {
            return (string)_subSections[name];
        }

        public void SetSubSection(string name, string value)
        {
            _subSections[name] = value;
        }

        //==============================================================
        // FORMS AND BINDINGS
        //==============================================================
        /// <summary>
        /// Element of a form bound to a field name, used when the form is posted.
        /// </summary>
        public void AddMaping(ValdazaBindingContainerObject form, string name, ValdazaElement element)
        {
            if (form != null)
                _formElementMap[form.GetHashCode() + "#" + name] = element;
        }

        /// <summary>
        /// The values posted in a form that had errors, to show them again; else, for a bound form,
        /// a new container showing its object's values.
        /// </summary>
        public BaseFormContainer GetFormContainer(string formName, object binding)
        {
            return (BaseFormContainer)_formContainers[formName + "#" + _hash(binding)]
                ?? (binding == null ? null : new BaseFormContainer(EvalContext, binding));
        }

        private static int _hash(object obj)
        {
            return obj == null ? 0 : obj.GetHashCode();
        }

        /// <summary>
        /// Key of an object of the page, sent in links as __valdaza_this and found again by the
        /// session's binding extender.
        /// </summary>
        public string GetObjectKey(UbiDomain domain, object thisObj)
        {
            lock (_objectKeys.SyncRoot)
            {
                string key = (string)_objectKeys[thisObj];
                if (key == null)
                {
                    key = (domain != null ? domain.Type.Name : thisObj.GetType().Name) + "_" + (++_nextKey);
                    _objectKeys[thisObj] = key;
                    _boundObjects[key] = thisObj;
                }
                return key;
            }
        }

        /// <summary>
        /// Finds the objects of the session's links: a session extender that is a binding
        /// extender, else the objects keyed by GetObjectKey.
        /// </summary>
        public IBindingExtender BindingExtender
        {
            get
            {
                if (_extenders != null)
                {
                    foreach (object ext in _extenders.Values)
                    {
                        if (ext is IBindingExtender)
                            return (IBindingExtender)ext;
                    }
                }
                return new ObjectKeyFinder(this);
            }
        }

        private sealed class ObjectKeyFinder : IBindingExtender
        {
            private readonly ValdazaSession _session;

            public ObjectKeyFinder(ValdazaSession session)
            {
                _session = session;
            }

            public object Find(string key)
            {
                lock (_session._objectKeys.SyncRoot)
                {
                    return _session._boundObjects[key];
                }
            }
        }

        //==============================================================
        // EXTENDERS
        //==============================================================
        private void _loadExtenders()
        {
            var extenders = new UbiHashtable();
            IDictionaryEnumerator it = ValdazaServer.Server.GetEngineExtenderEnumerator();
            while (it.MoveNext())
            {
                var factory = it.Value as IEngineExtenderFactory;
                if (factory == null)
                    continue;
                var ext = factory.GetExtender("ValdazaSession", this) as ISessionExtender;
                if (ext != null)
                    extenders[it.Key] = ext;
            }
            _extenders = extenders;
            _extendersDevice = Device;
        }

        public ISessionExtender GetExtender(string extenderName)
        {
            if (_extenders == null)
                _loadExtenders();
            return (ISessionExtender)_extenders[extenderName];
        }

        //==============================================================
        // VARIABLES
        //==============================================================
        /// <summary>
        /// Manager of the variables of a scope: the session's own for Session, Cookie, Thread and
        /// Page, none for Local.
        /// </summary>
        public IVariableManager GetVariableManager(ValdazaVariableScopeEnum scope)
        {
            if (scope == ValdazaVariableScopeEnum.Local)
                return null;
            lock (_variableManagers.SyncRoot)
            {
                var manager = (VariableManager)_variableManagers[scope];
                if (manager == null)
                {
                    manager = new VariableManager(scope);
                    _variableManagers[scope] = manager;
                }
                return manager;
            }
        }

        /// <summary>
        /// The value of a variable of a script, read without running the script's initialisation.
        /// </summary>
        public object GetVar(string scriptName, string varName, ValdazaVariableScopeEnum scope)
        {
            var manager = GetVariableManager(scope);
            if (manager == null)
                return null;
            var script = new NamedVariableContext(scriptName + "#");
            object value = manager.GetVar(EvalContext, script, "." + scriptName + "." + varName, UbiString.DefaultDomain);
            // the script was not initialised yet: it still has to be, on its first use
            if (script.InitAsked)
                manager.ResetInitializer(script);
            return value;
        }

        /// <summary>
        /// A script seen only by its name (key "name#" of a script without variants).
        /// </summary>
        private sealed class NamedVariableContext : IVariableContext
        {
            public NamedVariableContext(string varContextKey)
            {
                VarContextKey = varContextKey;
            }

            public string VarContextKey { get; }

            public bool InitAsked { get; private set; }

            public void InitVar(ProgEvalContext evalContext, ValdazaVariableScopeEnum? scope)
            {
                InitAsked = true;
            }
        }

        /// <summary>
        /// A script changed: its variables are initialised again.
        /// </summary>
        public void ResetVariableManager(IVariableContext varContext)
        {
            lock (_variableManagers.SyncRoot)
            {
                foreach (VariableManager manager in _variableManagers.Values)
                    manager.ResetInitializer(varContext);
            }
        }

        public void ResetSessionVariables()
        {
            lock (_variableManagers.SyncRoot)
            {
                foreach (VariableManager manager in _variableManagers.Values)
                    manager.Reset();
            }
        }

        //==============================================================
        // END OF LIFE
        //==============================================================
        /// <summary>
        /// The resources were reloaded: everything chosen from them is dropped.
        /// </summary>
        public void Invalidate()
        {
            _variants.Invalidate();
            _fileEntries.Clear();
            _formContainers.Clear();
            _formElementMap.Clear();
            _contexts.Clear();
            _previousContexts.Clear();
            if (_extenders != null)
            {
                foreach (ISessionExtender ext in _extenders.Values)
                    ext.Reset();
            }
        }

        /// <summary>
        /// The session ends.
        /// </summary>
        public void Clean()
        {
            Invalidate();
            _variants.Clean();
            _variableManagers.Clear();
            _subSections.Clear();
            _objectKeys.Clear();
            _boundObjects.Clear();
            _openContext = null;
            _extenders = null;
            RenderingContext = null;
            LastRenderingContext = null;
            ValdazaConnector = null;
            if (EvalContext != null)
                EvalContext.Clean();
            IsInit = false;
        }

        public string ToShortString()
        {
            return string.Format(SessionFormater, Site == null ? "" : Site.SiteName, Key, CurrentSection,
                                 _createTick, _create, _actionTick, _lastAction, Device);
        }

        public override string ToString()
        {
            return "Session " + Key + " site=" + (Site == null ? "" : Site.SiteName) + " page=" + CurrentPageName
                + " section=" + CurrentSection + " language=" + Language + " device=" + Device
                + " authorized=" + IsAuthorized + " lastAction=" + _lastAction;
        }
    }
}

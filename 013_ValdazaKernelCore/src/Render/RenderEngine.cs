/*
 * Maps rendering elements to device-specific objects and drives the rendering of element trees.
 * During startup, output factories registered by device name are used to build device layouts and
 * device elements; EndInit then freezes these tables, so every registration must happen before it.
 * Each RenderingContext is built with a canvas, a script manager and a layout manager taken from
 * the same device factory. RenderMainResource caches one top HostContainer per resource UniqId: it
 * reuses and refreshes that container while its Version matches the resource's LoadCount, and
 * renders again otherwise. Rendering goes through RenderElement, which calls the layout hooks,
 * StartRenderElement, RenderChild (which recurses into RenderElement for each child) and
 * EndRenderElement. Failures are wrapped with site, session and request details by
 * _getRenderingError, then either logged into Session.ErrorMessage or rethrown to the caller.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Diagnostics;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Debuger;
using Valdaza.Kernel.Core.Script;
using Valdaza.Kernel.Tools.Config;

namespace Valdaza.Kernel.Core.Render
{  
  /// <summary>
  /// Manage interface between VALDAZA elments and the device, initialize each object 
  /// </summary>
  public class RenderEngine
  {
    #region Members
    ///<summary>Hashtable containing the output factory</summary>
    private readonly UbiHashtable _outputFactories = new UbiHashtable();
    ///<summary>Hashtable containing the device elements</summary>
    private readonly UbiHashtable _deviceElements = new UbiHashtable();
    ///<summary>Hashtable containing the device layouts</summary>
    private readonly UbiHashtable _deviceLayouts = new UbiHashtable();
    ///<summary>Lock for RenderElement synchronisation in Design Mode</summary>
    private readonly UbiLock _lock = new UbiLock();
    ///<summary>Hashtable containing the top host container</summary>
    private readonly UbiHashtable _topHostContainer = new UbiHashtable();
    #endregion
    ///<summary>Valdaza Server reference</summary>
    private readonly ValdazaServer _server;
    /// <summary>
    /// contructor
    /// </summary>
    /// <param name="server">VALDAZA server</param>
    public RenderEngine(ValdazaServer server)
    {
      // Only stores the server. Extender stays null until EndInit runs, so rendering before
      // EndInit has no extender.
      _server = server;
    }

    /// <summary>
    /// End of instanciations
    /// </summary>
    public void EndInit()
    {
      // The extender is looked up by name on the server. A non-null object of the wrong type makes
      // this cast throw InvalidCastException.
      Extender = (IRenderEngineExtender)_server.GetEngineExtender("RenderEngineExtender");
      // Runs before the factory table is frozen, but after all RegisterOutputPackage calls,
      // because it loops over every registered device. It freezes _deviceElements itself.
      _initDeviceElement();

      // the outputFactories should not be modified after
      _outputFactories.SetReadOnly();
      // the device layouts should not be modified after
      _deviceLayouts.SetReadOnly();
    }

    /// <summary>
    /// Must run before EndInit, since _deviceLayouts becomes read-only there. Example: device
    /// "html" and layout "Grid" allocate the factory class "DeviceGridlayout" and store it under
    /// the key "html@Gridlayout".
    /// </summary>
    public void InitDeviceLayout(string layoutName, string deviceName)
    {
      IBaseDeviceLayout layout = AllocDeviceLayout(deviceName, layoutName);
      string className = deviceName + "@" + layoutName + "layout";
      _deviceLayouts[className] = layout;
    }

    private void _initDeviceElement()
    {
      // The keys are device names, because RegisterOutputPackage stores each factory under
      // factory.Device.
      ICollection outputFactoryList = _outputFactories.Keys;
      // for each output factory
      foreach (string factName in outputFactoryList)
      {
        // for each element factory
        foreach (UbiDomain domain in _server.World.Domains)
        {
          if (domain is ValdazaElement.Factory)
          {
            ValdazaElement.Factory elmFact = (ValdazaElement.Factory)domain;
            // Only concrete render-element factories with the "valdaza-render" prefix get device
            // elements. Other domains are skipped.
            if (elmFact.ValdazaTagPrefix.Equals("valdaza-render") && (domain is ValdazaRenderElement.Factory) && !domain.IsAbstract)
            {
              string elmClassName = elmFact.ValdazaTagName;
              // Factories with an empty tag name have no device element to build, so they are
              // skipped.
              if (elmClassName.Length != 0)
              {
                // AllocDeviceElement caches by device and short class name, so two tags that
                // reduce to the same name share one instance.
                AllocDeviceElement(factName, elmClassName); // creation of all needed device elements
              }
            }
          }
        }
      }
      // From here on, GetDeviceElement only reads this table. Elements not built in this loop are
      // never found later.
      _deviceElements.SetReadOnly();
    }

    /// <summary>
    /// Register all output factory
    /// </summary>
    public void RegisterOutputPackage(ValdazaOutputFactory factory)
    {
      // A second factory for the same device replaces the first one. After EndInit the table is
      // read-only.
      _outputFactories[factory.Device]=factory;
    }

    /// <summary>
    /// Get output factory by name
    /// </summary>
    public ValdazaOutputFactory GetOutputPackage(string name)
    {
      // Every Alloc method and GetOutputPackage caller goes through this lookup, so an unknown
      // device name fails here with a Valdaza error rather than with a null reference.
      ValdazaOutputFactory outputFactory =(ValdazaOutputFactory)_outputFactories[name];
      if(outputFactory==null)
      {
        throw ErrorHelper.GetValdazaError(null, "ValdazaInternalError: try to use a factory not registred: "+name);
      }
      return outputFactory;
    }
    /// <summary>
    /// Get the device extender defined at server startup, extender RenderEngineExtender
    /// </summary>
    public IRenderEngineExtender Extender
    {
      get;
      private set;
    }
    /// <summary>
    /// Instance new rendering context
    /// </summary>
    public RenderingContext AllocRenderingContext(string deviceName, FileManager.FileManager fileManager)
    {
      // The device factory builds the context by class name and passes this engine to its
      // constructor. Anything that is not a RenderingContext is rejected below.
      object obj = GetOutputPackage(deviceName).NewInstance("RenderingContext", new object[] { this });
      
      if(!(obj is RenderingContext))
      {
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a RenderingContext");
      }
      else
      {
        // The context must exist before its parts, because the canvas and the layout manager get
        // ctx as a constructor argument. The script manager is built from the device name alone.
        RenderingContext ctx= (RenderingContext)obj;
        ctx.FileManager = fileManager;
        ctx.Canvas = AllocDeviceCanvas(ctx, deviceName);
        ctx.ScriptManager = this.AllocScriptManager(deviceName);
        ctx.LayoutManager = AllocDeviceLayoutManager(ctx, deviceName);
        return ctx;
      }
    }
    /// <summary>
    /// Instance script manager
    /// </summary>
    public ScriptManager AllocScriptManager(string deviceName)
    {
      // Built by class name with no arguments. A wrong type or a null result both land in the
      // error branch, since "is" is false for null.
      object obj = GetOutputPackage(deviceName).NewInstance("ScriptManager");
      if(!(obj is ScriptManager))
      {
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a ScriptManager");      }
      else
      {
        return (ScriptManager)obj;
      }
    }
    /// <summary>
    /// Instance device cavas
    /// </summary>
    public Canvas AllocDeviceCanvas(RenderingContext ctx, string deviceName)
    {
      // The context is passed as the constructor argument, so each canvas belongs to exactly one
      // RenderingContext.
      object obj = GetOutputPackage(deviceName).NewInstance("Canvas", null, new object[] { ctx });
      if(!(obj is Canvas))
      {
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a Canvas");
      }
      else
      {
        return (Canvas)obj;
      }
    }
    /// <summary>
    /// Instance device layout
    /// </summary>
    public ILayoutManager AllocDeviceLayoutManager(RenderingContext ctx, string deviceName)
    {
      // Like the canvas, the layout manager receives its owning context, and the result is
      // accepted only if it implements ILayoutManager.
      object obj = GetOutputPackage(deviceName).NewInstance("LayoutManager", null, new object[] { ctx });
      if(!(obj is ILayoutManager))
      {
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a LayoutManager");
      }
      else
      {
        return (ILayoutManager)obj;
      }
    }
    /// <summary>
    /// Instance device layout
    /// </summary>
    public IBaseDeviceLayout AllocDeviceLayout(string deviceName, string layoutName)
    {
      // The class name is built from the layout name, for example "Flow" gives "DeviceFlowlayout",
      // looked up with the second argument "Layout". A failure names both the device and the
      // layout.
      object obj = GetOutputPackage(deviceName).NewInstance("Device" + layoutName + "layout", "Layout", null);
      if (!(obj is IBaseDeviceLayout))
      {
        throw ErrorHelper.GetValdazaError(null, "Unable to allocate a ILayout for : " + deviceName + "/" + layoutName);
      }
      else
      {
        return (IBaseDeviceLayout)obj;
      }
    }
    /// <summary>
    /// Instance device element
    /// </summary>
    public DeviceElement AllocDeviceElement(string deviceName, string elmClassName)
    {
      // The device class name is the part after the last underscore, for example "Valdaza_Button"
      // becomes "Button" with key "dev@Button". With no underscore, LastIndexOf returns -1, so the
      // whole name is kept.
      string className = UbiString.SubString(elmClassName,elmClassName.LastIndexOf("_")+1);
      // The key combines the device with the short name, for example "html@Button".
      string name = deviceName + "@" + className;

      DeviceElement layout = null;

      // Returns the cached instance when one exists, so each device and class pair is created at
      // most once.
      layout = (DeviceElement)_deviceElements[name];

      if (layout == null)
      {
        // A result of a type other than DeviceElement makes this cast throw.
        layout = (DeviceElement)GetOutputPackage(deviceName).NewInstance(className);
        if (layout != null)
        {
          // Only non-null results are cached. A null result is not cached, so the factory is asked
          // again on the next call.
          _deviceElements[name] = layout;
        }
      }
      // Returns null when the factory produced nothing.
      return layout;
    }
    /// <summary>
    /// Instancie l'élément de la technologie correspondant
    /// </summary>
    /// <returns>L'objet créé</returns>
    public DeviceElement GetDeviceElement(string deviceName, string elmClassName)
    {
      // Uses the same key derivation as AllocDeviceElement, so lookups match what was allocated.
      // Example: type name "Valdaza_Label" on device "html" gives "html@Label".
      string className = UbiString.SubString(elmClassName, elmClassName.LastIndexOf("_") + 1);
      string name = deviceName + "@" + className;
      // This is a read-only lookup. It returns null when no device element was built for the pair,
      // and RenderElement treats null as "do not render".
      DeviceElement layout = (DeviceElement)_deviceElements[name];
      return layout;
    }
    /// <summary>
    /// Instancie l'élément de la disposition correspondant
    /// </summary>
    /// <returns>L'objet créé</returns>
    public IBaseDeviceLayout GetDeviceLayout(RenderingContext ctx, string layoutType)
    {
      string deviceName = ctx.DeviceName;
      // The key is the device name, "@", and layoutType exactly as given, with no suffix added.
      string name = deviceName + "@" + layoutType;
      IBaseDeviceLayout layout = (IBaseDeviceLayout)_deviceLayouts[name];
      if(layout == null)
      {
        // A missing layout is an error here, unlike a missing device element, which only yields
        // null.
        throw ErrorHelper.GetValdazaError(null,"Layout "+layoutType+" is not implemented for this device " +deviceName);
      }
      else
      {
        return layout;
      }
    }

    /// <summary>
    /// Retrieve device element associate to elm
    /// </summary>
    public DeviceElement GetDeviceElement(RenderingContext ctx,ValdazaRenderElement elm)
    {
      // The lookup uses the runtime type name of the element. As a side effect, the element is
      // recorded as current on the context, so each call from Refresh or RenderElement also marks
      // which element is being processed.
      DeviceElement result = GetDeviceElement(ctx.DeviceName, elm.GetType().Name);
      ctx.CurrentElement=elm;
      ctx.CurrentElementName=elm.GetNameOrId(ctx.EvalContext);
      return result;
    }
    /// <summary>
    /// Invalidate top host container on element refresh. If any par of rendering must be refresh   
    /// </summary>
    public void InvalElement(string id)
    {
      // Drops the cached top container for this id, so the next RenderMainResource call for it
      // renders from scratch. The lock matches the other accesses to _topHostContainer in
      // RenderMainResource.
      lock (_topHostContainer.SyncRoot)
      {
        _topHostContainer.Remove(id);
      }
    }    
    #region Rendering methods
    /// <summary>
    /// Début le rendu d'une ressource
    /// </summary>
    /// <param name="ctx">Contexte de rendu</param>
    /// <param name="resource">ressource principale à rendre</param>
    /// <returns>Retourne le HostContainer</returns>    
    public object RenderMainResource(RenderingContext ctx,ValdazaResource resource)
    { 
      try
      {
        // Each main resource render resets the "render" monitor and opens a section and a task,
        // which the finally block closes and dumps.
        if (ValdazaEnvironment.TimingMonitor)
        {
          UbiMonitor.GetMonitor("render").ResetMonitor();
          UbiMonitor.GetMonitor("render").StartMonitorSection("RenderMainResource " + resource.Identifier);
          UbiMonitor.GetMonitor("render").StartTask("RenderMainResource " + resource.Identifier);
        }

        HostContainer container = null;
        string uniqId = null;
        // Caching applies only to contexts that need host controls. Otherwise uniqId stays null
        // and every call renders anew.
        if (ctx.NeedHostControl())
        {
          uniqId = resource.UniqId;
          lock (_topHostContainer.SyncRoot)
          {
            container = (HostContainer)_topHostContainer[uniqId];
          }
        }


        // A version mismatch means the resource was reloaded since the cached render. Example:
        // container Version 3 with LoadCount 4 makes the extender invalidate the container,
        // removes it, and leads to a fresh render below.
        if ((container != null) && (container.Version != resource.LoadCount))
        {
          Extender.InvalidateTopHostContainer(container);
          container = null;
          lock (_topHostContainer.SyncRoot)
          {
            _topHostContainer.Remove(uniqId);
          }
        }
          

        if (container == null)
        {
          // Passing the resource as the element renders the whole tree through RenderElement.
          container = Render(ctx, resource);
          if (ctx.NeedHostControl())
          {
            // The LoadCount is stamped on the container so that the next call can detect a reload.
            container.Version = resource.LoadCount;
            lock (_topHostContainer.SyncRoot)
            {
              _topHostContainer[uniqId] = container;
            }
          }
        }
        else if (ctx.NeedHostControl())
        {
          // The cached container is kept and updated in place. Refresh, called with a null parent,
          // finds it again in _topHostContainer by the resource's UniqId.
          UbiLog.Debug("Refresh main resource:" + resource.UniqId);
          Refresh(ctx,resource, null,false);
        }
        // When no host control is needed, this is simply what Render returned, which may be null.
        return container;
      }
      catch (Exception e)
      {
        UbiException valdazaErr = null;
        if (resource != null)
        {
          // Unlike element-level failures, a failure of the main resource is wrapped with the page
          // name and file position and then rethrown to the caller.
          valdazaErr = _getRenderingError(e, ctx,RenderLocalizedStringsBase.ERR_RENDERING_PAGE + ":" + resource.GetName(ctx.EvalContext), resource.ValdazaFilePosition);
        }
        else
        {
          valdazaErr = _getRenderingError(e, ctx,RenderLocalizedStringsBase.ERR_RENDERING_PAGE + ": null", null);
        }
        throw valdazaErr;
      }
      finally
      {         
        // Closes the task and section opened at the start, even when rendering threw.
        if (ValdazaEnvironment.TimingMonitor)
        {
          UbiMonitor.GetMonitor("render").EndTask("RenderMainResource " + resource.Identifier);
          UbiMonitor.GetMonitor("render").StopMonitorSection("RenderMainResource " + resource.Identifier);
          UbiMonitor.GetMonitor("render").DumpPerf();
        }
      }
    }

    public HostContainer Render(RenderingContext ctx, ValdazaRenderElement elm)
    {
      // Renders without an existing host container, so RenderElement creates or finds one.
      return Render(ctx,elm, null);
    }
    
    /// <summary>
    /// Début le rendu d'une ressource.
    /// VALDAZA call this method from SGL code.
    /// </summary>
    /// <param name="ctx">Contexte de rendu</param>
    /// <param name="elm">élément courant sur lequel s'apèle le render</param>
    /// <returns>Retourne le HostContainer si besoin, Null sinon</returns>   
    public HostContainer Render(RenderingContext ctx, ValdazaRenderElement elm, HostContainer hostContainer)
    {
      // In design mode, renders are serialized on _lock. Otherwise several renders may run at the
      // same time.
      if (Server.ValdazaServer.IsDesignModeS)
      {
        lock (_lock)
        {
          // The host container argument goes in as the element's host control with no parent. A
          // null result, such as when no device element exists, passes through the cast as null.
          return (HostContainer)(object)RenderElement(ctx, elm, false, hostContainer, null, false); 
        }
      }
      return (HostContainer)(object)RenderElement(ctx, elm, false,hostContainer,null,false);
    }
    /// <summary>
    /// Rafraichit l'affichage d'une ressource ou d'un CustomTag sans recalculer la cible (uniquement pour les actions ajax basées sur des URL FRIENDs).
    /// VALDAZA call this method from SGL code.
    /// </summary>
    /// <param name="ctx">Le contexte de rendu</param>
    /// <param name="elm">L'élément courant sur lequel s'appel le render</param>
    /// <param name="parentHostContainer">Le parent Host container</param>
    /// <param name="firstRefresh">Si le rafraichissement est le premier d'une séquence ou non</param>
    public void Refresh(RenderingContext ctx, ValdazaRenderElement elm,HostContainer parentHostContainer,bool firstRefresh)
    {
      try
      {

        // The original element is kept to detect when BeginRefresh substitutes another one.
        ValdazaElement baseElm = elm;
        HostControl hostControl = null;
        HostContainer innerHostContainer=null;


        DeviceElement devElm = GetDeviceElement(ctx, elm);
        

        // Nested elements find their existing host control under the parent by UniqId. Top-level
        // ones find it in the top-container cache.
        if (parentHostContainer != null)
        {
          hostControl = parentHostContainer.GetChild(elm.UniqId);
        }
        else
        {
          hostControl = (HostControl)_topHostContainer[elm.UniqId];          
        }

        // When the element's host control is itself a container, its children refresh under it.
        // Otherwise they refresh under the same parent as this element.
        if (hostControl != null && hostControl is HostContainer)
        {
          innerHostContainer = (HostContainer)hostControl;
        }
        else
        {
          innerHostContainer = parentHostContainer;
        }

        if (ctx.NeedHostControl())
        {
          // Visibility is reapplied from the condition as it evaluates now, before BeginRefresh
          // runs.
          bool oldResult = elm.GetConditionResult(ctx);
          if (devElm != null)
          {
            devElm.SetObjVisibility(hostControl, oldResult);
          }
        }



        // BeginRefresh may return null to stop here. It may also return a different element, which
        // is then refreshed in place of this one under the same parent, and the original's
        // children and EndRefresh are skipped.
        elm = elm.BeginRefresh(ctx, devElm, hostControl, parentHostContainer, firstRefresh);
        if (elm == null)
        {
          return;
        }
        if (baseElm != elm)
        {
          Refresh(ctx, elm, parentHostContainer, firstRefresh);
          return;
        }
        // A chained element that refreshes directly also refreshes its target resource under the
        // inner container. Its own children are still refreshed afterwards.
        if (elm is ValdazaRenderChainedElement && ((ValdazaRenderChainedElement)elm).DirectRefresh())
        {
          ValdazaElement real = (ValdazaRenderElement)((ValdazaRenderChainedElement)elm).GetResource(ctx);
          if(real!=null && real is ValdazaRenderElement)
          {
            Refresh(ctx, (ValdazaRenderElement)real, innerHostContainer, firstRefresh);
          }
        }

        
        
        IEnumerator it2=elm.GetChildrenEnumerator();
        while (it2.MoveNext())
        {
          // Each child must be a ValdazaRenderElement. Any other type makes this cast throw, and
          // the catch below logs it.
          ValdazaRenderElement chld = (ValdazaRenderElement)it2.Current;
          Refresh(ctx, chld, innerHostContainer, firstRefresh);
        }
        // Reached only when no substitution took place, so begin and end calls pair up on the same
        // element.
        elm.EndRefresh(ctx,devElm, hostControl, parentHostContainer, firstRefresh);
        return;
      }
      catch (Exception e)
      {
        // Errors are logged and stored in Session.ErrorMessage, not rethrown. A failing child is
        // caught in its own call, so its siblings still refresh.
        UbiException valdazaErr = _getRenderingError(e, ctx,RenderLocalizedStringsBase.ERR_RENDERING + ":" +elm.GetType().Name, elm.FilePosition);
        ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(valdazaErr);        
        UbiLog.Exception(valdazaErr);
      }
    }
    /// <summary>
    /// Internal method for error message generation
    /// </summary>
    /// <param name="ex">Une exception Valdaza, Dot net ou UbiExpression</param>
    private static UbiException _getRenderingError(Exception ex, RenderingContext ctx, string prefix, ValdazaFilePosition filePos)
    {
      // Each detail falls back to "unknow" when the site, the session or its connector is missing.
      string siteName="unknow";
      string pageName="unknow";
      string key="unknow";
      string currentSection="unknow";
      string requestUrl="unknow";
      NameValueCollection nameValueRequestParam=null;
      if(ctx.Site!=null){siteName= ctx.Site.SiteName;};
      if(ctx.Session!=null){
        pageName = ctx.Session.CurrentPageName;
        currentSection = ctx.Session.CurrentSection;
        key = ctx.Session.Key;
        if( ctx.Session.ValdazaConnector!=null)
        {
          requestUrl = ctx.Session.ValdazaConnector.RequestUrl;
          nameValueRequestParam = ctx.Session.ValdazaConnector.QueryStringValues;
        }
      }
      // Fields are joined with " : " in the order prefix, site, session key, page, section, URL
      // and query values. A null value concatenates as an empty string.
      UbiException ube = ErrorHelper.GetValdazaError(ex, prefix + ":" + siteName + " : " + key + " : " + pageName+" : "+currentSection+ " : "+requestUrl+" : "+nameValueRequestParam, filePos);  //need for server Admin so Localization is not impoprtant
      return ube;
    }
    /// <summary>
    /// Lance le rendu d'un élément.
    /// Calls "StartRenderElement" and "RenderChild" and "EndRenderElement"
    /// </summary>
    /// <param name="ctx">Le contexte de rendu</param>
    /// <param name="elm">l'élément qui doit être rendu</param>
    /// <returns>Un HostContainer</returns>
    public HostControl RenderElement(RenderingContext ctx,ValdazaRenderElement elm,bool bypassLayout,HostControl hostControl,HostContainer parentHostContainer,bool contextChange)
    {
      ILayoutManager layout = ctx.LayoutManager;
      try
      {
        // Also marks elm as the current element on the context.
        DeviceElement devElm = GetDeviceElement(ctx, elm);
        // A monitor section is opened only for elements with children. The finally block tests the
        // same condition to close it.
        if (ValdazaEnvironment.TimingMonitor)
        {
          if (elm.ChildrenCount > 0)
          {
            UbiMonitor.GetMonitor("render").StartMonitorSection("RenderElement " + elm.Identifier);
          }
          UbiMonitor.GetMonitor("render").StartTask("RenderElement " + elm.Identifier);
          
        }
      
        // Compiling happens before the condition is evaluated, so the condition sees compiled
        // parameters.
        if(elm.IsNeedCompilation)//Required for custom tag parameter
        {
          elm.Compile(ctx.CompileContext,false);
        }
        
        // The condition is evaluated even when the element is skipped below.
        bool mayRender = elm.GetConditionResult(ctx);
        
        //If no device element is found, no children too (desactivate device "gargabe"
        if (devElm == null)
        {
          // No host control, layout hook or child rendering happens for this subtree.
          return null;
        }

        // A limit context restricts rendering to listed elements. The Ajax variant is used only
        // when no limit context is open and the context supports Ajax.
        ValdazaSubSessionLimitContext subCtx = (ValdazaSubSessionLimitContext)ctx.Session.GetOpenContext(typeof(ValdazaSubSessionLimitContext), false);
        if (subCtx == null && ctx.AjaxSupport)
        {
          subCtx = (ValdazaSubSessionLimitContext)ctx.Session.GetOpenContext(typeof(ValdazaSubSessionAjaxContext), false);
        }
        if (subCtx != null)
        {
          // An element matches by Identifier first, then by its evaluated name.
          bool contains = subCtx.ContainsElement(elm.Identifier);
          if (!contains)
          {
            contains = subCtx.ContainsElement(elm.GetName(ctx.EvalContext));
          }
          if (!contains)
          {
            // An unlisted element under an active context loses its device element and renders
            // without it. Its subCtx is cleared, so this call does not reactivate the context.
            if (subCtx.IsActive)
            {
              devElm = null;
            }
            subCtx = null;            
          }
          else
          {
            subCtx.IsActive=false;
          }
        }

        bool hostControlNeeded = ctx.NeedHostControl();
        if (hostControlNeeded)
        {
          // When host controls are needed, any hostControl passed in is replaced by the one found
          // or created here.
          hostControl = InitHostControl(ctx,elm,devElm,bypassLayout,hostControl,parentHostContainer,contextChange,mayRender);
        }
        // Any value other than RET_DEFAULT returned by BeginElementRendering skips the start,
        // child and end steps. The section hooks and EndElementRendering still run.
        int renderFinalRetCode = ILayoutManagerRetCodeEnum.RET_DEFAULT;
        ValdazaRenderResult startRenderRes = ValdazaRenderResult.Ok;
        try
        {

          if (!bypassLayout && layout != null)
          {
            renderFinalRetCode = layout.BeginElementRendering(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender);
          }          
          if (renderFinalRetCode == ILayoutManagerRetCodeEnum.RET_DEFAULT)
          {
            // When host controls are needed, hidden elements still go through the element's steps,
            // and StartRenderElement then sets their visibility from the false condition.
            if (mayRender || hostControlNeeded)
            {
              startRenderRes = StartRenderElement(ctx, elm, devElm, bypassLayout, hostControl, parentHostContainer, contextChange, mayRender);
            }
          }
          if (!bypassLayout && layout != null && elm is ValdazaRenderContainerElement)
          {
            // Section hooks surround the child rendering, but only for container elements.
            layout.BeginSection(ctx, (ValdazaRenderContainerElement)elm, hostControl, parentHostContainer, contextChange, mayRender);
          }
          if (renderFinalRetCode == ILayoutManagerRetCodeEnum.RET_DEFAULT)
          {
            // Children render only when BeginRender returned Ok.
            if (startRenderRes == ValdazaRenderResult.Ok)
            {
              if (mayRender || hostControlNeeded)
              {
                RenderChild(ctx, elm, devElm, hostControl, parentHostContainer);
              }
            }
          }
          if (renderFinalRetCode == ILayoutManagerRetCodeEnum.RET_DEFAULT)
          {
            if (mayRender || hostControlNeeded)
            {
              // The end step does not depend on the start result, so it runs even when children
              // were skipped.
              EndRenderElement(ctx, elm, devElm, hostControl, parentHostContainer);
            }
          }
          if (!bypassLayout && layout != null)
          {
            if (elm is ValdazaRenderContainerElement)
            {
              // The section ends before the element's rendering ends, mirroring the order of the
              // begin calls.
              layout.EndSection(ctx, (ValdazaRenderContainerElement)elm, hostControl, parentHostContainer, contextChange, mayRender);
            }
            layout.EndElementRendering(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender);
          }
        }
        catch(UbiException renderErr)
        {
          // The start and child steps rethrow UbiException after storing the session message. They
          // are logged here, so the element stops without failing its parent.
          UbiLog.Exception(renderErr);
        }
        

        if (subCtx != null)
        {
          // Reactivates the limit context after a listed element's subtree has finished.
          subCtx.IsActive = true;
        }

        return hostControl;
      }
      catch(Exception e)
      {
        if (e.GetBaseException().Message.IndexOf("raw expression") >= 0)
        {
          // A base message containing "raw expression" invalidates the compile state up to the
          // root resource.
          UbiLog.Error("RAW_EXPRESSION", "Raw expression detect, invalidate resource : " + elm.ParentRootResource.Name);
          elm.InvalidateCompileStateToRootResource();
        }
        // Stored and logged, not rethrown. The parent continues with its next child, and receives
        // whatever host control was set before the failure.
        UbiException valdazaErr = _getRenderingError(e, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(valdazaErr);
        UbiLog.Exception(valdazaErr);
        return hostControl;
      }        
      finally
      {        
        // Closes the task, and the section when one was opened, whatever the outcome.
        if (ValdazaEnvironment.TimingMonitor)
        {          
          UbiMonitor.GetMonitor("render").EndTask("RenderElement " + elm.Identifier);
          if (elm.ChildrenCount > 0)
          {
            UbiMonitor.GetMonitor("render").StopMonitorSection("RenderElement " + elm.Identifier);            
          }
        }
      }
    }

    /// <summary>
    /// Calls "InitHostElement" :Initialize Host Control
    /// </summary>
    internal static HostControl InitHostControl(RenderingContext ctx,ValdazaRenderElement elm, DeviceElement devElm,bool bypassLayout,HostControl hostControl, HostContainer parentHostContainer, bool contextChange,bool mayRender)
    {
      try
      {
        string uniqId = elm.UniqId;

        if (parentHostContainer != null)
        {
          // Under a parent, the existing child with this UniqId is reused, even over a hostControl
          // passed in.
          hostControl = parentHostContainer.GetChild(uniqId);
        }
        // A new host control is created when none exists and a device element is present, or
        // whenever the context changes.
        if (((hostControl == null) && (devElm != null)) || contextChange)
        {
          hostControl = devElm.InitHostElement(ctx, uniqId, elm, parentHostContainer, contextChange);

          if (hostControl != null && parentHostContainer != null)
          {
            // The new control is added to the parent's child list. It is attached to the parent's
            // device object only when the control allows it and the context did not change.
            parentHostContainer.AddChilds(hostControl);            
            if (!hostControl.IgnoreAddChild && !contextChange)
            {
              devElm.AttachChildObj(parentHostContainer, hostControl);
            }
          }
        }
      }
      catch (Exception e)
      {
        ctx.RestoreContext();
        UbiException valdazaErr = _getRenderingError(e, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        // An earlier, more detailed message is kept. The error is rethrown and reaches
        // RenderElement's outer catch.
        if (ctx.Session.ErrorMessage == null)//contains more information
        {
          ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(valdazaErr);
        }
        throw valdazaErr;
      }
      return hostControl;
    }

    /// <summary>
    /// Appel la méthode startRender de l'élément
    /// </summary>
    /// <param name="ctx">Le contexte de rendu</param>
    /// <param name="elm">L'élément en cours de rendu</param>
    public static ValdazaRenderResult StartRenderElement(RenderingContext ctx,ValdazaRenderElement elm,DeviceElement devElm, bool bypassLayout, HostControl hostControl, HostContainer parentHostContainer, bool contextChange,bool mayRender)
    {

      ValdazaRenderResult result = ValdazaRenderResult.Ok;
      
      try
      {
        // Context state is saved first, discarded with UndoSaveContext on success and restored on
        // failure, so a failed step leaves the context as it was.
        ctx.SaveContext();
        if (elm.IsNeedCompilation)//Required for custom tag parameter
        {
          elm.Compile(ctx.CompileContext, false);
        }
        Debug.Instance.CheckPoint(Debug.CK_RENDER, elm, elm.FilePosition);

        // This result decides in RenderElement whether the children render.
        result = elm.BeginRender(ctx, devElm, hostControl, parentHostContainer,contextChange);        
        // Visibility follows the condition result only for elements that ask for it.
        if (ctx.NeedHostControl() && elm.ShouldSetVisibility)
        {
          if (devElm != null)
          {
             devElm.SetObjVisibility(hostControl,mayRender);
          }
        }
        // The first render also runs the refresh begin hook, with firstRefresh set to true.
        // EndRenderElement pairs it with EndRefresh.
        elm.BeginRefresh(ctx, devElm, hostControl, parentHostContainer, true);

        ctx.UndoSaveContext();
      }
      catch (Exception e)
      {
        ctx.RestoreContext();
        UbiException valdazaErr = _getRenderingError(e, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        if (ctx.Session.ErrorMessage == null)//contains more information
        {
          ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(valdazaErr);
        }
        // Rethrown as UbiException, which RenderElement's inner catch logs before it continues.
        throw  valdazaErr;
      }
      return result;
    }

    /// <summary>
    /// Appel la méthode RenderChld
    /// </summary>
    /// <param name="ctx">Le contexte de rendu</param>
    /// <param name="elm">L'élément en cours de rendu</param>
    public void RenderChild(RenderingContext ctx,ValdazaRenderElement elm,DeviceElement devElm,HostControl hostControl,HostContainer parentHostContainer)
    {
      try
      {
        ctx.SaveContext();
        // The element's own child hook runs before its children are rendered.
        elm.RenderChild(ctx, devElm, hostControl, parentHostContainer);
        if (elm.ChildrenCount > 0)
        {
          // The element's host control becomes the parent of its children. When it has none, the
          // children attach to this element's parent.
          HostContainer childHostCtnParent = (HostContainer)hostControl;
          if (childHostCtnParent == null)
          {
            childHostCtnParent = parentHostContainer;
          }
          IEnumerator enumerator = elm.GetChildrenEnumerator();
          while (enumerator.MoveNext())
          {
            object elmChild = enumerator.Current;
            if (elmChild is ValdazaRenderElement)
            {
              // Each child starts with no host control and finds or creates its own under the
              // parent. Children that are not render elements are skipped, and a failing child is
              // caught inside its own call.
              RenderElement(ctx, (ValdazaRenderElement)elmChild, false, null, childHostCtnParent, false);
            }
          }
        }
        ctx.UndoSaveContext();
      }
      catch (Exception e)
      {
        ctx.RestoreContext();
        UbiException valdazaErr = _getRenderingError(e, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        if (ctx.Session.ErrorMessage == null)//contains more information
        {
          ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(valdazaErr);
        }
        throw valdazaErr;
      }
    }
    /// <summary>
    /// Appele la méthode EndRender
    /// </summary>
    /// <param name="ctx">Le contexte de rendu</param>
    /// <param name="elm">L'élément en cours de rendu</param>
    public static void EndRenderElement(RenderingContext ctx,ValdazaRenderElement elm,DeviceElement devElm,HostControl hostControl,HostContainer parentHostContainer)
    {
      // Child rendering changed the current element on the context, so it is set back to this
      // element before EndRender.
      ctx.CurrentElement=elm;
      ctx.CurrentElementName=elm.GetNameOrId(ctx.EvalContext);
      try
      {
        ctx.SaveContext();
        elm.EndRender(ctx, devElm, hostControl, parentHostContainer);
        elm.EndRefresh(ctx,devElm,hostControl,parentHostContainer,true);
        ctx.UndoSaveContext();
      }
      catch (Exception e)
      {
        ctx.RestoreContext();          
        UbiException valdazaErr = _getRenderingError(e, ctx, RenderLocalizedStringsBase.ERR_RENDERING + ":" + elm.GetType().Name, elm.FilePosition);
        // Unlike the start and child steps, end failures are logged and not rethrown.
        ctx.Session.ErrorMessage = ValdazaServer.GetExceptionBuffer(valdazaErr);                          
        UbiLog.Exception(valdazaErr);
      }
    }
    #endregion
  }
}

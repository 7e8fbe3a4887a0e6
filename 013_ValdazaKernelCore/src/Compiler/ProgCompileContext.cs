/*
 * Builds and caches compiled VALDAZA expressions for one site, and resolves the names those
 * expressions use. The context holds an expression compiler, a resource manager, a site name and a
 * stack of "this" frames. PushThisType and PopThisType change the innermost frame, and that frame
 * together with the scope key picks which cache partition Compile uses. ResolveName looks a name
 * up in local variables first, then in the this frames from innermost outward, then in the
 * registered extenders. A single Lock object guards the cache tables and the frame stack, and each
 * push should be matched by a pop.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Diagnostics;

using Valdera.Kernel.Collections;

using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Tools.Config;

using Valdaza.Kernel.Tools;
using Valdaza.Kernel.Tools.Error;

using Valdaza.Kernel.Core.Globalization;


namespace Valdaza.Kernel.Core.Compiler
{
///<summary>
///The class is a context used to compile&#xA; an VALDAZA expression.
///</summary>
///<label language="en_US">This class is a context used to compile&#xA; an VALDAZA expression.</label>
///<label language="fr_FR">Cette classe est un context pour la compilation d'une&#xA; expression VALDAZA.</label>
public sealed class ProgCompileContext : UbiCompilationContext
{
  private ValdazaServer _server;
  private UbiStack _thisInfoStack;
  private UbiHashtable _compileCache;

  /// <summary>
  /// The same lock object is handed to the outer cache table, to each per-key table created in
  /// Compile and to the frame stack, so one lock statement covers all of them.
  /// </summary>
  public UbiLock Lock { get; } = new UbiLock();


  /// <summary>
  /// The compiler must be created and its packages imported before the four ResolveType calls,
  /// because ResolveType asks the compiler and throws if a name cannot be resolved, which would
  /// abort construction.
  /// </summary>
  public ProgCompileContext(ValdazaServer valdazaServer, ValdazaResourceManager resourceManager, string siteName)
  {
    _compileCache = new UbiHashtable(Lock);
    _thisInfoStack = new UbiStack(Lock);

    _server = valdazaServer;

    ExpressionCompiler = new UbiValdazaExpressionCompiler();

    ResourceManager = resourceManager;
    ExpressionCompiler.AddImportedPackage("Valdaza.Kernel.Core.Server");
    ExpressionCompiler.AddImportedPackage("Valdaza.Kernel.Core.State");
    ExpressionCompiler.AddImportedPackage("Valdera.Kernel.Http");

    SiteName = siteName;

    VoidType = ResolveType("void");
    StringType = ResolveType("string");
    IntegerType = ResolveType("integer");
    BooleanType = ResolveType("boolean");
    
    // This bottom frame has no parent and a null value, so the stack starts with one entry;
    // PopThisType treats an empty stack as an error.
    ThisInfoAcc = new ThisInfo(null, null);
    lock (Lock)
    {
      _thisInfoStack.Push(ThisInfoAcc);
    }
    ValdazaServer.DisplayValdazaStateLn("");
    _compileContextExtender = null;
  }


  /// <summary>
  /// The new context shares the compiler, base types, extenders, resource manager and site of cx,
  /// but gets its own empty cache and frame stack, so nothing compiled under cx is reused. If cx is
  /// null, only the frame stack is set up and every other property keeps its default value.
  /// </summary>
  public ProgCompileContext(ProgCompileContext cx)
  {
    _compileCache = new UbiHashtable(Lock);
    _thisInfoStack = new UbiStack(Lock);

    if (cx != null)
    {
      ExpressionCompiler = cx.ExpressionCompiler;
      _server = cx._server;

      VoidType = cx.VoidType;
      StringType = cx.StringType;
      IntegerType = cx.IntegerType;
      BooleanType = cx.BooleanType;

      _compileContextExtender = cx._compileContextExtender;
      ResourceManager = cx.ResourceManager;
      SiteName = cx.SiteName;

      IsDomainRegistered = cx.IsDomainRegistered;
      IsVariableRegistered = cx.IsVariableRegistered;
    }


    ThisInfoAcc = new ThisInfo(null, null);
    lock (Lock)
    {
      _thisInfoStack.Push(ThisInfoAcc);
    }
  }



  /// <summary>
  /// counter for measuring performance
  /// </summary>
  public ValdazaCounter CounterAcc
  { 
    get;
    set;
  }



  private UbiHashtable _compileContextExtender;

  /// <summary>
  /// The table is marked read-only as soon as it is assigned, and that applies to every holder of
  /// the same table, including contexts copied from this one.
  /// </summary>
  public UbiHashtable CompileContextExtender 
  { 
    set 
    { 
      _compileContextExtender = value;
      _compileContextExtender.SetReadOnly();
    } 
  }

  /// <summary>
  /// Returns null rather than an empty enumerator when no extender table was set, so callers must
  /// check for null.
  /// </summary>
  public IEnumerator CompileContextExtendersEnumerator
  {
    get
    {
      if (_compileContextExtender == null)
      {
        return null;
      }

      return _compileContextExtender.Values.GetEnumerator();
    }
  }

    ///<summary>
	///Gets the IsDomainRegistered
	///</summary> 
	///<label language="en_US">This property is used to obtain the IsDomainRegistered.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le IsDomainRegistered.</label>
    public bool IsDomainRegistered
    { get; set; }

    ///<summary>
	///Gets the IsVariableRegistered
	///</summary> 
	///<label language="en_US">This property is used to obtain the IsVariableRegistered.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le IsVariableRegistered.</label>
    public bool IsVariableRegistered
    { get; set; }


  #region VALDAZA Object Support
    ///<summary>
	///Gets the ResourceManager
	///</summary> 
	///<label language="en_US">This property is used to obtain the ResourceManager.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le ResourceManager.</label>
    public ValdazaResourceManager ResourceManager    
    { get; private set; }

    public ValdazaResource GetResource(string type, string name)
    {
      return GetResource(type, name, true);
    }

    /// <summary>
    /// A null type returns null without asking the manager; otherwise the lookup is scoped to this
    /// context's SiteName.
    /// </summary>
    public ValdazaResource GetResource(string type, string name, bool searchExternal)
    {
      if (type == null)
      {
        return null;
      }
      return ResourceManager.GetResource(type, name, SiteName, searchExternal);
    }
    
    public void EnsureLoad(object obj)
    {
      this.EnsureLoad(obj, false);
    }

    /// <summary>
    /// Does nothing unless delayed loading is enabled, obj is a ValdazaResource and that resource
    /// is marked DelayLoad. After loading, it compiles the resource with this context only when the
    /// resource allows a direct post-load, ignoreCompile is false and precompilation is enabled.
    /// </summary>
    public void EnsureLoad(object obj, bool ignoreCompile)
    {
      if (!ValdazaEnvironment.DelayedLoadEnabled)
      {
        return;
      }

      if (!(obj is ValdazaResource))
      {
        return;
      }
      ValdazaResource res = (ValdazaResource)obj;

      if (!res.DelayLoad)
      {
        return; 
      }

      //server 
      ResourceManager.EnsureLoad(res);

      if (res.MayDoDirectPostLoad())
      {
        if (!ignoreCompile)
        {
          if (ValdazaEnvironment.PrecompileEnabled)
          {
            res.Compile(this, false);
          }
        }
      }
    }

	public void MakeLoad(object obj)
    {
      this.MakeLoad(obj, false);
    }

    /// <summary>
    /// Unlike EnsureLoad, this always loads, without checking the delayed-load settings. obj must
    /// be a ValdazaResource, or the cast throws.
    /// </summary>
    public void MakeLoad(object obj, bool ignoreCompile)
    {
      ValdazaResource res = (ValdazaResource)obj;

      // server 
      ResourceManager.MakeLoad(res);

      if (res.MayDoDirectPostLoad())
      {
        if (!ignoreCompile)
        {
          if (ValdazaEnvironment.PrecompileEnabled)
          {
            res.Compile(this, false);
          }
        }
      }
    }
  #endregion

    ///<summary>
	///Gets the Key
	///</summary> 
	///<label language="en_US">This property is used to obtain the Key.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le Key.</label>
    public string Key
    {
      // Combines the innermost frame key with the scope key; this string names the cache partition
      // in Compile, so the same expression text compiled under another frame or scope is cached
      // separately. Example: the bottom frame has a null value, so its key is "/"; with scope key
      // 5 this gives "//5".
      get 
      {
        int variableKey = base.Scope.Key;

        if (ThisInfoAcc != null)
        {
          return ThisInfoAcc.Key + "/" + variableKey;
        }
        else
        {
          return "" + variableKey;
        }
      }
    }


    ///<summary>
  	///PushThisType
  	///</summary> 
  	///<label language="en_US">This method is used to push the This Type.</label>
  	///<label language="fr_FR">Cette methode permet de pusher le Type des This.</label>
  	///<param name="thisType" language="en_US" default="this type">The type of this</param>
  	///<param name="thisType" language="fr_FR" default="Type du This">Le type du This.</param>
    public void PushThisType(object thisType)
    {
      // Resolvers, resources and domains are stored as the frame value unchanged; any other object
      // is replaced by the type the compiler reports for it. Each new frame links to the previous
      // one through Parent, and that link is what ResolveName walks.
      lock (Lock)
      {
        if ((thisType is IResolve) || (thisType is ValdazaResource)
            || (thisType is UbiDomain))
        {
          ThisInfoAcc = new ThisInfo(ThisInfoAcc, thisType);
        }
        else
        {
          ThisInfoAcc = new ThisInfo(ThisInfoAcc, ExpressionCompiler.GetObjectType(thisType));
        }
        _thisInfoStack.Push(ThisInfoAcc);
      }
    }

    public void PopThisType()
    {
      lock (Lock)
      {
        // The pop happens before the check, so an unbalanced pop that removes the bottom frame
        // throws and leaves the stack empty.
        _thisInfoStack.Pop();
        if (_thisInfoStack.Count == 0)
        {
          throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_INVALID_THIS_STACK);
        }
        ThisInfoAcc = (ThisInfo)_thisInfoStack.Peek();
      }
    }

    /// <summary>
    /// Gives the innermost frame value only when it is a UbiDomain; a resolver, a resource or the
    /// bottom frame gives null.
    /// </summary>
    public UbiDomain ThisDomain
    {
      get
      {
        object val = ThisInfoAcc.Value;
        if (val is UbiDomain)
        {
          return (UbiDomain)val;
        }
        return null;
      }
    }



    ///<summary>
	///Gets the ExpressionCompiler
	///</summary> 
	///<label language="en_US">This property is used to obtain the ExpressionCompiler.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le ExpressionCompiler.</label>
    public UbiValdazaExpressionCompiler ExpressionCompiler
    {
      get;
      private set;
    }


    /// <summary>
    /// An immutable link in the frame chain; the stack holds the same objects, and Parent gives the
    /// outward walk without touching the stack.
    /// </summary>
    public sealed class ThisInfo
    {
      public ThisInfo(ThisInfo parent, object thisVal)
      {
        Parent = parent;
        Value = thisVal;
      }

      public object Value
      { get; }

      public ThisInfo Parent
      { get; }

      /// <summary>
      /// Writes "/" and then the value's string form, which StringBuilder leaves empty for a null
      /// value. For a resolver it also writes "/" and the resolver's own key, so two resolvers with
      /// the same string form still give different keys.
      /// </summary>
      public string Key
      {
        get 
        {
          System.Text.StringBuilder bld = new System.Text.StringBuilder();

          bld.Append('/');

          bld.Append(Value);

          if (Value is IResolve)
          {
            bld.Append('/');
            bld.Append(((IResolve)Value).Key);
          }
          return bld.ToString();
        }
      }
    }

    public ThisInfo ThisInfoAcc
    { get; private set; }

    

    /// <summary>
    /// Compile an expression, using the cache of the current scope.
    /// </summary>
    /// <param name="expression">The expression to compile</param>
    /// <returns>The compiled expression</returns>
    public override UbiExpression Compile(string expression)
    { 
      //check if the expression is in the cache
      UbiExpression exp = null;

      // The partition key is read before taking the lock; it depends on the current frame and
      // scope at the time of the call.
      string variantKey = Key;

      UbiHashtable expCache = null;
      lock (Lock)
      {
        expCache = (UbiHashtable)_compileCache[variantKey];

        // A partition table is created on first use of a key, so the miss path below always has a
        // table to store into.
        if (expCache == null)
        {
          //compile cache is accessed frequently and often empty
          expCache = new UbiHashtable(Lock);
          _compileCache[variantKey] = expCache;
        }

        exp = (UbiExpression)expCache[expression];

        if (exp != null)
        {
          //find in cache

          if (CounterAcc != null)
          {
            // The site named "_global" counts as the master for the counter events, and every
            // other site counts as a site event.
            if (SiteName.Equals("_global"))
            {
              CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_HIT_MASTER);
            }
            else
            {
              CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_HIT_SITE);
            }
          }

          UbiValdazaPerfMonitor.IncrementCompileExpCacheHit(SiteName);

          return exp;
        }
      }


      if (CounterAcc != null)
      {
        if (SiteName.Equals("_global"))
        {
          CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_MISS_MASTER);
        }
        else
        {
          CounterAcc.DoGlobalEvent(ValdazaCounter.EVT_DO_COMPILE_EXP_CACHE_MISS_SITE);
        }
      }

      UbiValdazaPerfMonitor.IncrementCompileExpCacheMiss(SiteName);



      // Compilation runs outside the lock, so two threads that miss on the same text may both
      // compile it, and the later store replaces the earlier one. The result is stored into the
      // partition table fetched above.
      exp = ExpressionCompiler.Compile(this, expression);

      lock (Lock)
      {
        expCache[expression] = exp;
      }

      return exp;
    }

    /// <summary>
    /// Removes one expression text from every partition and leaves the partition tables in place,
    /// even if they are now empty.
    /// </summary>
    public void InvalidateCompileCache(string expression)
    {
      lock (Lock)
      {
        foreach (UbiHashtable expressionHash in _compileCache.Values)
        {
          if (expressionHash[expression] != null)
          {
            expressionHash.Remove(expression);
          }
        }
      }
    }

    /// <summary>
    /// Drops all partitions at once; Compile recreates them lazily.
    /// </summary>
    public void InvalidateCompileCache()
    {
      lock (Lock)
      {
        _compileCache.Clear();
      }
    }

    public override object ResolveName(string name)
    {
      // Local variables of the current scope take priority over anything from the this frames or
      // the extenders.
      UbiExpression varExp = Scope.LookupLocalVariable(name);
      if (varExp != null)
      {
        return varExp;
      }

      // local scope
      ThisInfo thisInfo;
      // "this" resolves from the innermost frame only: a domain gives a this expression and a
      // resolver is returned as is. A null value or a resource falls through to the ordinary
      // search below.
      if (name.Equals("this"))
      {
        object t = ThisInfoAcc.Value;
        if (t is UbiDomain)
        {
          return new UbiThisExpression((UbiDomain)t);
        }
        else if (t is IResolve)
        {
          return (IResolve)t;
        }
      }

      // Walks from the innermost frame outward, so an inner resolver hides outer names with the
      // same spelling.
      for (thisInfo = ThisInfoAcc; thisInfo != null; thisInfo = thisInfo.Parent)
      {
        object v = thisInfo.Value;
 
        if (v is IResolve)
        {
          UbiExpression fieldRes = ((IResolve)v).ResolveName(name);
          if (fieldRes != null)
          {
            return fieldRes;
          }
        }

        if (v is UbiDomain)
        {
          UbiDomain thisDom = (UbiDomain) v;

          Type objType = thisDom.GetType();
          
          // A domain whose runtime type derives from XmlElement accepts any name as an XML
          // expression, so the search stops here and outer frames and extenders are never
          // consulted.
          if (typeof(System.Xml.XmlElement).IsAssignableFrom(objType))
          {
            return new UbiXmlExpression(name);
          }
        }
      }


      if (_compileContextExtender != null)
      {
        // Extenders are asked in the enumeration order of the table values, and the first non-null
        // answer wins; null means the name is unknown.
        foreach (Object obj in _compileContextExtender.Values)
        {
          UbiExpression r = ((ICompileContextExtender)obj).ResolveName(this, name);
          if (r != null)
          {
            return r;
          }
        }
      }
      return null;
    }

    public void CompileResource(ValdazaResource resource)
    {
      ValdazaResource res = resource;
      // Compiles the resource and then each following sibling reached through NextNode; every
      // sibling must be a ValdazaResource for the cast to succeed.
      while (res != null)
      {
        res.Compile(this, false);
        res = (ValdazaResource)res.NextNode;
      }
    }

    public UbiDomain VoidType
    { get; }

    public UbiDomain StringType
    { get; }

    public UbiDomain IntegerType
    { get; }

    public UbiDomain BooleanType
    { get; }

    /// <summary>
    /// Maps "int" and boxed-style names to the compiler's lowercase names, so both "int" and
    /// "Integer" become "integer". The match is case-sensitive and any other name is passed through
    /// unchanged. When the compiler returns null, the method throws an error that contains the
    /// mapped name.
    /// </summary>
    public UbiDomain ResolveType(string name)
    {
      if (name.Equals("int"))
      {
        name = "integer";
      }
      else if (name.Equals("String"))
      {
        name = "string";
      }
      else if (name.Equals("Boolean"))
      {
        name = "boolean";
      }
      else if (name.Equals("Byte"))
      {
        name = "byte";
      }
      else if (name.Equals("Short"))
      {
        name = "short";
      }
      else if (name.Equals("Integer"))
      {
        name = "integer";
      }
      else if (name.Equals("Long"))
      {
        name = "long";
      }
      else if (name.Equals("Float"))
      {
        name = "float";
      }
      else if (name.Equals("Double"))
      {
        name = "double";
      }
      UbiDomain ret = ExpressionCompiler.ResolveType(name);

      if (ret != null)
      {
        return ret;
      }
      throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_INVALID_TYPE, name));
    }

    public string DebugString()
    {
      return "progCompileContext:" + Key;
    }

    public bool IgnoreBinding
    { get; set; }


    #region ContextResolver
    /// <summary>
    /// Only the SITENAME property is answered, and its value is always "_global" whatever the
    /// SiteName property holds; every other name gives null.
    /// </summary>
    public string GetProperties(string pName)
    {
      if (pName.Equals(ValdazaResourceStrings.SITENAME))
      {
        return "_global";
      }
      return null;
    }

    public string VariantKey
    {
      get { return "_global";}
    }

    public string SiteName
    { get; set; }
    #endregion

    /// <summary>
    /// The cache is emptied while the table still exists, and then the references to the compiler,
    /// server, frame stack and resource manager are released. Compile, ResolveName and the frame
    /// methods all use fields that are nulled here.
    /// </summary>
    public void Clean()
    {
      lock (_compileCache.SyncRoot)
      {
        _compileCache.Clear();
      }
      ExpressionCompiler = null;
      _server = null;
      _thisInfoStack = null;
      ThisInfoAcc = null;
      ResourceManager = null;
      SiteName = null;
    }

    public UbiArrayList GetCompletion(ValdazaCompletionModeEnum completionMode, string prefix)
    {
      // A completion mode other than the three handled below returns this empty list.
      UbiArrayList ret = new UbiArrayList();

      if (completionMode == ValdazaCompletionModeEnum.TagPrefix)
      {
        // Each resource factory adds its prefix, in the map's index order.
        UbiOrderedMap resourceFactories = _server.World.ResourceFactories;
        for (int ind = 0; ind < resourceFactories.Count; ind++)
        {
          ValdazaResourceFactory factory = (ValdazaResourceFactory)resourceFactories[ind];
          ret.Add(factory.ResourcePrefix);
        }
      }
      else if (completionMode == ValdazaCompletionModeEnum.TagSuffix)
      {
        foreach (ValdazaElement.Factory d in ResourceManager.Server.World.Domains)
        {
          // This is a substring test, not a starts-with test, so a prefix that occurs anywhere in
          // a domain's tag prefix matches; an empty prefix matches every domain.
          if (d.ValdazaTagPrefix.IndexOf(prefix) >= 0)
          {
            ret.Add(d.ValdazaTagName);
            
          }
        }
      }
      else if (completionMode == ValdazaCompletionModeEnum.TagAttribute)
      {
        // Attribute completion always lists the columns of the "valdaza-render:label" domain,
        // whatever the prefix is; if that domain is not found, the list stays empty.
        UbiSerializableObject.Factory label = (UbiSerializableObject.Factory) ResourceManager.Server.World.LookupDomain("valdaza-render:label");
        if (label != null)
        {
          foreach (UbiProperty p in label.Properties)
          {
            ret.Add(p.ColumnName);
          }
        }
      }

      return ret;
    }
  }
}

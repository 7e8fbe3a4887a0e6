/*
 * Base class for the elements of a tree. Each element holds an optional parent, a child list
 * created on first use, and a name stored either as plain text or as a parsed expression. Compile
 * takes the element's lock, clears the needs-compilation flag and calls CompileI, which compiles
 * this element's expressions and then recurses into the children. The invalidation methods set the
 * flag again on this element, on its descendants or on its ancestors. Static helpers turn
 * attribute text into expressions or boxed numbers (Parse), and turn stored values back into
 * strings, booleans, doubles or ints through an evaluation context. Clone and UpdateXml walk the
 * same child list to deep-copy the tree or to write it into an XmlDocument.
 */
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Tools.StringHelpers;
using Sage.Shared.Core;
using System;
using System.ComponentModel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;


namespace Valdaza.Kernel.Core.CoreElements {
  public abstract class ValdazaElement : UbiSerializableObject, ICustomTypeDescriptor, UbiOperationTarget, Valdera.Desktop.Design.IUbiVerbSource, System.ComponentModel.IComponent, System.IDisposable {
    /// <summary>
    /// Called from the constructor. It marks the element as needing compilation and, in design mode
    /// only, attaches a UbiVerbHelper as the component Site.
    /// </summary>
    private void _init() {
      IsNeedCompilation=true;
      if(UbiCore.IsDesignMode) {
        Site=new Valdera.Desktop.Design.UbiVerbHelper(this);
      }
    }
    /// <summary>
    /// Stays null until the first child is added. The enumerator, Children and ChildrenCount all
    /// treat null the same as an empty list.
    /// </summary>
    private UbiArrayList _children;
    /// <summary>
    /// a string or an expression
    /// </summary>
    private object _name;
    [Browsable(false)]
    public System.ComponentModel.ISite Site { get; set; }
    
    /// <summary>
    /// Only raises Disposed with empty event args; no other state is released here.
    /// </summary>
    public void Dispose() {
      Disposed?.Invoke( this, System.EventArgs.Empty );
    }
    public event EventHandler Disposed;
    [Browsable(false)]
    public virtual System.ComponentModel.Design.DesignerVerbCollection Verbs {
      get {
        return new System.ComponentModel.Design.DesignerVerbCollection();
      }
    }
    /// <summary>
    /// Every verb created here routes its click to DoVerbAction. The verb's text is the only data
    /// attached to it.
    /// </summary>
    protected void AddVerb(System.ComponentModel.Design.DesignerVerbCollection verbs, string text) {
      System.ComponentModel.Design.DesignerVerb designerVerb=new System.ComponentModel.Design.DesignerVerb(text, new EventHandler(DoVerbAction));
      verbs.Add(designerVerb);
    }
    private void DoVerbAction(object sender, EventArgs e) {
      // The sender is the DesignerVerb that AddVerb wired to this handler, so the cast holds for
      // verbs created there. The verb object itself is passed on to the server's event handler.
      System.ComponentModel.Design.DesignerVerb verb=(System.ComponentModel.Design.DesignerVerb)sender;
      Server.ValdazaServer.Server.EventHandler.DoVerb(verb);

    }
    [Browsable(false)]
    public Tools.Error.ValdazaFilePosition ValdazaFilePosition { get; private set; }
    [Browsable(false)]
    [ReadOnly(true)]
    public bool AlreadyVerify { get; set; }
    /// <summary>
    /// A EditableResource on ce rechargera deux fois !
    /// </summary>
    public void ResetChild() {
      // Outside design mode, children are always dropped. In design mode they are dropped only
      // when the resource is not editable, so an editable resource keeps its in-memory children.
      if(!ValdazaServer.IsDesignModeS) {
        _children=null;
        return;
      }
      if(!IsResourceEditable) {
        _children=null;
      }
    }
    /// <summary>
    /// Désallocation des enfants (evite que l'objet mére conserve les objets recréés)
    /// Désallocation inconditionnelle.
    /// </summary>
    public void UnconditionalResetChild() {
      _children=null;
    }
    /// <summary>
    /// Neither DeleteChild overload clears the removed child's Parent.
    /// </summary>
    public void DeleteChild(int index) {
      _children.RemoveAt(index);
    }
    public void DeleteChild(ValdazaElement child) {
      _children.Remove(child);
    }
    [ReadOnly(true)]
    [Browsable(false)]
    public virtual bool IsElementEditable => false;
    [ReadOnly(true)]
    [Browsable(false)]
    public virtual bool IsResourceEditable => false;
    [Browsable(false)]
    public ValdazaFilePosition FilePosition { get {return ValdazaFilePosition;} set {ValdazaFilePosition=value;} }
    [Browsable(false)]
    [ReadOnly(true)]
    public bool IsNeedCompilation { get; set; } =true;
    [Browsable(false)]
    [ReadOnly(true)]
    public UbiLock Lock { get; } =new UbiLock();
    /// <summary>
    /// Drops the children and marks the element for recompilation; nothing is rebuilt here.
    /// </summary>
    public virtual void Reload() {
      _children=null;
      IsNeedCompilation=true;
    }
    public ValdazaElement(Factory factory, object parent) : base(factory, parent) {
      _init();
    }
    /// <summary>
    /// Sets the child's Parent before storing it, creates the list on first use, and appends the
    /// child at the end. Insert follows the same steps but places the child at a given position.
    /// </summary>
    public void AddChildElement(ValdazaElement elt) {
      elt.Parent=this;
      if(_children==null) {
        _children=new UbiArrayList();
      }
      _children.Add(elt);
    }
    public void Insert(int index, ValdazaElement elt) {
      elt.Parent=this;
      if(_children==null) {
        _children=new UbiArrayList();
      }
      _children.Insert(index, elt);
    }
    [Browsable(false)]
    virtual public string ResourceType {
      get {
        return ("");
      }

      set {
      }
    }
    [Browsable(false)]
    public String Type => GetFactory().Signature;
    [Browsable(false)]
    [ReadOnly(true)]
    virtual public string CountableType => "ValdazaElement";
    [Browsable(false)]
    public String BaseType => GetFactory().ShortTypeName;
    public ValdazaElement GetChild(int i) {
      return(ValdazaElement)_children[i];
    }
    /// <summary>
    /// Linear scan over direct children only. It returns the first child whose Identifier equals
    /// the name exactly (case-sensitive), or null when none does.
    /// </summary>
    public ValdazaElement GetChild(String name) {
      for(int i=0;i<_children.Count;i++) {
        ValdazaElement child=(ValdazaElement)_children[i];
        String ident=child.Identifier;
        if(ident!=null&&ident.Equals(name)) {
          return child;
        }
      }
      return null;
    }
    public System.Collections.IEnumerator GetChildrenEnumerator() {
      // When there are no children it hands back the shared empty enumerator, so callers can loop
      // without checking for null.
      if(_children==null||_children.Count==0) {
        return UbiArrayList.EmptyEnumerator;
      }
      return _children.GetEnumerator();
    }
    [Browsable(false)]
    public UbiArrayList Children {
      get {
        if(_children!=null) {
          return _children;
        }
        // When there are no children it returns the shared empty array rather than null.
        return UbiArrayList.EmptyArray;
      }
    }
    [Browsable(false)]
    public int ChildrenCount {
      get {
        if(_children!=null) {
          return _children.Count;
        }
        return 0;
      }
    }

    [Browsable(false)]
    public ValdazaElement Parent { get; set; }

    /// <summary>
    /// Outside design mode, the existing child list is made read-only. In design mode it is left
    /// mutable.
    /// </summary>
    public void FreezeChildren() {
      if(UbiCore.IsDesignMode) {
        return;
      }
      if(_children!=null) {
        _children.SetReadOnly();
      }
    }
    /// <summary>
    /// The flag is checked and cleared inside the lock, so a second caller returns at once. Because
    /// the flag is cleared before CompileI runs, a re-entrant call on the same thread also returns
    /// instead of recursing. On failure the flag is restored to true so that a later call retries,
    /// and the error is wrapped with the element's Type, Name and file position.
    /// </summary>
    public virtual void Compile(ProgCompileContext compileContext, bool ignoreChild) {
      lock(Lock) {
        if(!IsNeedCompilation) {
          return;
        }
        IsNeedCompilation=false;
        try {
          if(Tools.Config.ValdazaEnvironment.CountersEnabled) {
            // With counters enabled, the site name "_global" counts as a master compile event and
            // any other site counts as a site compile event.
            if(compileContext.SiteName.Equals("_global")) {
              compileContext.CounterAcc.DoGlobalEvent(Core.ValdazaCounter.EVT_DO_COMPILE_ELEMENT_MASTER);
            }else {
              compileContext.CounterAcc.DoGlobalEvent(Core.ValdazaCounter.EVT_DO_COMPILE_ELEMENT_SITE);
            }
          }
          UbiValdazaPerfMonitor.IncrementCompileElement(compileContext.SiteName);
          CompileI(compileContext, ignoreChild);
        }catch(Exception ex) {
          IsNeedCompilation=true;
          throw ErrorHelper.GetValdazaError(ex,UbiString.Format(EngineLocalizedStringsBase.ERR_COMPILE_TAG, Type, Name),ValdazaFilePosition);
        }
      }
    }
    /// <summary>
    /// For example, Identifier "header" and BaseType "ValdazaLabel" give "header#ValdazaLabel".
    /// </summary>
    [Browsable(false)]
    virtual public string Key => Identifier+"#"+BaseType;
    /// <summary>
    /// Marks only this element; the children keep their state. The log line reads ParentResource,
    /// so an element with no resource ancestor throws the orphan error here.
    /// </summary>
    virtual public void InvalidateCache() {
      ValdazaServer.DisplayValdazaStateLn("Invalidate Element : "+Identifier+" / "+ParentResource.FullKey);
      IsNeedCompilation=true;
    }
    /// <summary>
    /// Marks this element and then, depth-first, every descendant.
    /// </summary>
    public void InvalidateChild() {
      ValdazaServer.DisplayValdazaStateLn("Invalidate ElementC : "+Identifier+" / "+ParentResource.FullKey);
      IsNeedCompilation=true;
      System.Collections.IEnumerator iEnum=GetChildrenEnumerator();
      while(iEnum.MoveNext()) {
        ((ValdazaElement)iEnum.Current).InvalidateChild();
      }
    }
    /// <summary>
    /// Marks this element and each ancestor in turn, up to the element that has no Parent.
    /// </summary>
    public void InvalidateCompileStateToRootResource() {
      ValdazaServer.DisplayValdazaStateLn("Invalidate ElementC : "+Identifier+" / "+ParentResource.FullKey);
      IsNeedCompilation=true;
      if(Parent!=null) {
        Parent.InvalidateCompileStateToRootResource();
      }
    }
    /// <summary>
    /// Compiles this element's own expressions first, then the children unless ignoreChild is true.
    /// Overrides can add steps around these calls.
    /// </summary>
    virtual public void CompileI(ProgCompileContext compileContext, bool ignoreChild) {
      CompileExpression(compileContext);
      if(!ignoreChild) {
        CompileChild(compileContext, ignoreChild);
      }
    }
    public void CompileChild(ProgCompileContext compileContext, bool ignoreChild) {
      System.Collections.IEnumerator iEnum=GetChildrenEnumerator();
      while(iEnum.MoveNext()) {
        ((ValdazaElement)iEnum.Current).Compile(compileContext, ignoreChild);
      }
    }
    /// <summary>
    /// Applies the operation to this element only and returns the operation's result.
    /// PropagateOperationToExpression below returns true without visiting any expression.
    /// </summary>
    virtual public bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter) {
      return operation.ApplyTo(this, parameter);
    }
    virtual public bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
      return true;
    }
    [Browsable(false)]
    public ValdazaResource ParentResource {
      // version récursive 
      get {
        // Walks up the Parent chain and stops at the nearest element that is a ValdazaResource,
        // including this element itself. It throws the orphan error if the chain ends first.
        if(this is ValdazaResource) {
          return (ValdazaResource)this;
        }
        if(Parent!=null) {
          return Parent.ParentResource;
        }
        throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_ELEMENT_ORPHAN, ValdazaFilePosition);
      }
    }
    [Browsable(false)]
    public ValdazaResource ParentRootResource {
      // version récursive 
      get {
        // Unlike ParentResource, this stops only at a resource that has no Parent, so a nested
        // resource keeps climbing to the top.
        if(this is ValdazaResource&&Parent==null) {
          return (ValdazaResource)this;
        }
        if(Parent!=null) {
          return Parent.ParentRootResource;
        }
        throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_ELEMENT_ORPHAN, ValdazaFilePosition);
      }
    }
    /// <summary>
    /// Depth-first, pre-order search in which the first match wins. The identifier (or GetIdOnly
    /// when the identifier is empty) is compared with the name and with "." plus the name, so the
    /// identifier ".title" matches "title". Next, if evalContext is given, the evaluated name is
    /// compared. Only then are the children searched. compileContext is only passed down.
    /// </summary>
    virtual public ValdazaElement SearchElementByName(ProgCompileContext compileContext, ProgEvalContext evalContext, string elmName) {
      string eltId=Identifier;
      if(string.IsNullOrEmpty(eltId))
        eltId=GetIdOnly(evalContext);
      if(eltId!=null) {
        if(eltId.Equals(elmName)||eltId.Equals("."+elmName)) {
          return this;
        }
      }
      if(evalContext!=null) {
        string name=GetName(evalContext);
        if(name!=null&&name.Equals(elmName)) {
          return this;
        }
      }
      System.Collections.IEnumerator iEnum=GetChildrenEnumerator();
      while(iEnum.MoveNext()) {
        ValdazaElement fromChild=((ValdazaElement)iEnum.Current).SearchElementByName(compileContext, evalContext, elmName);
        if(fromChild!=null) {
          return fromChild;
        }
      }
      return null;
    }
    [Browsable(false)]
    [ReadOnly(true)]
    virtual public string UniqId => Parent.UniqId+"."+Identifier;
    public override string ToString() {
      return Type+" : "+Identifier;
    }
    [Browsable(false)]
    public string Identifier {
      get {
        // A plain-text name is the identifier. When the name is an expression, render elements
        // fall back to their Id and all other elements give "".
        if(_name is string) {
          return(string)_name;
        }
        if(this is ValdazaRenderElement) {
          return((ValdazaRenderElement)this).Id;
        }
        return "";
      }
    }

    // strip gérer les unités de longeurs de caractère px, em, pt => utile pour l'audio labs
    public static string StripFontSize(string fontSize) {
      // Cuts the text at the first "pt", otherwise at "px", otherwise at "em": "12px" gives "12"
      // and "1.5em" gives "1.5". Text without any of these units, and null, are returned
      // unchanged.
      if(fontSize==null) {
        return fontSize;
      }
      int pos=-1;
      pos=fontSize.IndexOf("pt");
      if(pos>=0) {
        return fontSize.Substring(0, pos);
      }
      pos=fontSize.IndexOf("px");
      if(pos>=0) {
        return fontSize.Substring(0, pos);
      }
      pos=fontSize.IndexOf("em");
      if(pos>=0) {
        return fontSize.Substring(0, pos);
      }
      return fontSize;
    }
    [Category("BaseParameter"), ReadOnly(true)]
    virtual public string Name {
      get {
        return Format(_name);
      }
      set { _name=Parse(value); }
    }
    /// <summary>
    /// An expression name is evaluated against evalCtx, while a plain name is returned as it is.
    /// GetNameOrId returns the same value as this method.
    /// </summary>
    public string GetName(ProgEvalContext evalCtx) {
      return GetStringValue(_name, evalCtx);
    }
    public virtual string GetIdOnly(ProgEvalContext evalCtx) {
      return "";
    }
    public string GetNameOrId(ProgEvalContext evalCtx) {
      return GetName(evalCtx);
    }
    public string GetNameOrIdFilter(ProgEvalContext ctx) {
      return FormatName(GetName(ctx));
    }
    /// <summary>
    /// FB 31819 JS16190 should not use the element ID as a JavaScript variable name
    /// </summary>
    /// <param name="name">element name</param>
    /// <returns>element name modified to avoid illegal Javascript variable names</returns>
    public static string FormatName(string name) {
      // Dots and hyphens both become underscores: "main.top-bar" gives "main_top_bar". Existing
      // underscores are kept.
      if(name==null) {
        return null;
      }
      //Note: (FB 853, ) a underscore should be preserved in the name replaced all dots with underscore
      return name.Replace('.', '_').Replace('-', '_');
    }
    /// <summary>
    /// Replaces the name, even an expression, with the id that the resource manager generates for
    /// this element.
    /// </summary>
    public void AutoName(ValdazaResourceManager rm) {
      _name=rm.GetAutoId(this);
    }
    [Browsable(false)]
    public int NbAttributes => GetFactory().PropertyCount;
    /// <summary>
    /// The index-based accessors follow the factory's property order. SetAttribute below looks
    /// properties up by column name and silently ignores an unknown column.
    /// </summary>
    public string GetAttributeName(int index) {
      return GetFactory().Properties[index].ColumnName;
    }
    public object GetAttributeValue(int index) {
      return GetFactory().Properties[index].GetInstanceValue(this);
    }
    public object GetAttributeValue(String attributeName) {
      //le mecanisme dans l'ide fournit de "simples" noms d'attributs, pas des noms de colonnes sql !
      for(int l=0;l<GetFactory().PropertyCount;l++) {
        UbiProperty p=GetFactory().Properties[l];
        if(p.Name.Equals(attributeName)) {
          return p.GetInstanceValue(this);
        }
      }
      return null;
    }
    public void SetAttribute(string attrColumnName, object value) {
      UbiProperty prop=GetFactory().GetPropertyByColName(attrColumnName);
      if(prop!=null) {
        prop.SetInstanceValue(this, value);
      }
    }

    // expression evaluation protocole
    // ===============================
    public virtual void CompileExpressionAfterThis(ProgCompileContext compileContext) {
      
    }
    /// <summary>
    /// Recompiles the name when it is an expression and stores the result back; a plain name is
    /// kept unchanged. Overrides that call this keep the name compiled.
    /// </summary>
    virtual protected void CompileExpression(ProgCompileContext compileContext) {
      _name=Compile("ValdazaElement@name", _name, compileContext);
    }
    public static string GetStringValue(object objTarget, ProgEvalContext ctx) {
      object value=GetValue(objTarget, ctx);
      if(value==null) {
        return null;
      }
      // For an enum, the SQL value's text is taken first and is then replaced by the enum label
      // when one exists. The result is null if neither is available.
      if(value.GetType().IsEnum) {
        string label=null;
        object enumData=UbiCSharpEnum.Domain.GetSqlValueFromObject(value);
        if(enumData!=null) {
          label=enumData.ToString();
        }
        var enumVal= UbiCSharpEnum.Domain.GetEnumLabel((Enum)value);
        if(enumVal!=null) {
          label=enumVal;
        }
        return label;
      }
      if(value is string) {
        return(string)value;
      }
      return value.ToString();
    }
    public static bool GetBooleanValue(object objTarget, ProgEvalContext ctx) {
      return GetBooleanValue(objTarget, ctx, false);
    }
    /// <summary>
    /// The strings "true" and "yes" give true, and "false" and "no" give false, in any case. Any
    /// other string, and any value that is neither a string nor a boxed boolean, gives
    /// defaultValue; for example "Yes" gives true and "1" gives the default.
    /// </summary>
    public static bool GetBooleanValue(object objTarget, ProgEvalContext ctx, bool defaultValue) {
      object value=GetValue(objTarget, ctx);
      string strValue=value as string;
      if(strValue!=null) {
        if(strValue.Equals("true",StringComparison.InvariantCultureIgnoreCase)) {
          return true;
        }
        if(strValue.Equals("yes",StringComparison.InvariantCultureIgnoreCase)) {
          return true;
        }
        if(strValue.Equals("false",StringComparison.InvariantCultureIgnoreCase)) {
          return false;
        }
        if(strValue.Equals("no",StringComparison.InvariantCultureIgnoreCase)) {
          return false;
        }
        return defaultValue;
      }
      if(UbiBoolean.IsBoxed(value)) {
        return UbiBoolean.Unbox(value);
      }
      return defaultValue;
    }
    public static double GetDoubleValue(object objTarget, ProgEvalContext ctx) {
      return GetDoubleValue(objTarget, ctx, 0.0);
    }
    /// <summary>
    /// A string is parsed with the default as fallback, a decimal is converted, and a boxed double
    /// is unboxed. Anything else, including null, gives defValue.
    /// </summary>
    public static double GetDoubleValue(object objTarget, ProgEvalContext ctx, double defValue) {
      object value=GetValue(objTarget, ctx);
      if(value is string) {
        return UbiDouble.Parse((string)value, defValue);
      }
      if(value is decimal) {
        return Decimal.ToDouble((decimal)value);
      }
      if(UbiDouble.IsBoxed(value)) {
        return UbiDouble.Unbox(value);
      }
      return defValue;
    }
    public static int GetIntValue(object objTarget, ProgEvalContext ctx) {
      return GetIntValue(objTarget, ctx, 0);
    }
    public static int GetIntValue(object objTarget, ProgEvalContext ctx, int defValue) {
      object value=GetValue(objTarget, ctx);
      if(value is string) {
        string strValue=(string)value;
        // A single trailing "%" is removed before parsing, so "50%" gives 50.
        if(strValue.EndsWith("%")) {
          strValue=UbiString.SubString(strValue, 0, strValue.Length-1);
        }
        return UbiInteger.Parse(strValue, defValue);
      }
      if(UbiInteger.IsBoxed(value)) {
        return UbiInteger.Unbox(value);
      }
      return defValue;
    }

    /// <summary>
    /// Returns false when the current value is null and true when there is no last value. Otherwise
    /// it returns true only if lastValue differs from the source form of valAct. For example, an
    /// expression with formula "a+b" against lastValue "=a+b" gives false.
    /// </summary>
    public bool MayResolve(object valAct, object lastValue) {
      // Travail sur les cache
      object initValue=ValdazaElement.GetInitialValue(valAct);
      if(valAct==null) {
        return false;
      }
      if(lastValue==null) {
        return true;
      }
      if(!lastValue.Equals(initValue)) {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Non-expression values are returned as they are. An expression gives null when there is no
    /// context, and an evaluation failure is rethrown wrapped in the evaluate-attribute error.
    /// </summary>
    public static object GetValue(object objTarget, ProgEvalContext ctx) {
      if(objTarget==null) {
        return null;
      }
      if(objTarget is UbiExpression) {
        if(ctx==null) {
          return null;
        }
        try {
          return ctx.GetValue((UbiExpression)objTarget);
        }catch(Exception ex) {
          throw ErrorHelper.GetValdazaError(ex, EngineLocalizedStringsBase.ERR_EVALUATE_ATTRIBUTE);
        }
      }
      return objTarget;
    }
    /// <summary>
    /// Gives the same source form as Format: "=" plus the formula for an expression, and the value
    /// itself otherwise.
    /// </summary>
    public static object GetInitialValue(object objTarget) {
      if(objTarget is UbiExpression) {
        return "="+((UbiExpression)objTarget).ExpressionFormula;
      }
      return objTarget;
    }
    /// <summary>
    /// Writes properties and children straight into the existing xmlSubNode instead of creating a
    /// tag for this element.
    /// </summary>
    public virtual void UpdateXml(ValdazaWorld world, System.Xml.XmlDocument doc, System.Xml.XmlNode xmlMainNode, System.Xml.XmlNode xmlSubNode, string subResourceType,
                                  string prefix, string classPrefix) {
      _updateXml(world, doc, xmlSubNode, subResourceType, prefix, classPrefix);

    }
    public virtual void UpdateXml(ValdazaWorld world, System.Xml.XmlDocument doc, System.Xml.XmlNode parentNode, string subResourceType, string prefix, string classPrefix) {
      // Drops classPrefix from the type name and lowercases its first letter, so with prefix
      // "Valdaza", "ValdazaLabel" becomes the tag "label".
      string t= UbiString.SubString(BaseType,classPrefix.Length);
      string tName=UbiString.SubString(t,0,1).ToLower()+UbiString.SubString(t,1);
      // The prefix serves both as the element prefix and as the namespace URI.
      System.Xml.XmlNode node=doc.CreateElement(prefix,tName,prefix);
      parentNode.AppendChild(node);
      _updateXml(world,doc,node,subResourceType,prefix,classPrefix);

    }
    private void _updateXml(ValdazaWorld world, System.Xml.XmlDocument doc, System.Xml.XmlNode node, string subResourceType,
                                  string prefix, string classPrefix) {
      // Properties are written only when the server reports the element as new XML. The children
      // are visited in either case.
      if(ValdazaServer.Server.IsNewXml(this)) {
        this.GetFactory().WriteXmlProperties((System.Xml.XmlElement)node, (UbiClassInstance)this);
      }
      UpdateXmlChild(world, doc, node, subResourceType, prefix, classPrefix);

    }
    protected virtual void UpdateXmlChild(ValdazaWorld world, System.Xml.XmlDocument doc, System.Xml.XmlNode parentNode, string subResourceType,
                                  string prefix, string classPrefix) {
      // Each child goes through the overload that creates its own tag under parentNode.
      System.Collections.IEnumerator iEnum=GetChildrenEnumerator();
      while(iEnum.MoveNext()) {
        ((ValdazaElement)iEnum.Current).UpdateXml(world,doc,parentNode,subResourceType,prefix,classPrefix);
      }
    }
    virtual public void AutoInit() {

    }
    /// <summary>
    /// Takes over the clone's child list (the list is shared, not copied) and re-parents each child
    /// to this element. The verify, compile and check flags are reset so the element is checked and
    /// compiled again.
    /// </summary>
    virtual public void UpdateFromClone(ValdazaResource clone) {
      this._children=clone._children;
      this.AlreadyVerify=false;
      this.IsNeedCompilation=true;
      this.CheckInProgress=false;
      if(this._children==null) {
        return;
      }
      for(int i=0;i<_children.Count;i++) {
        ((ValdazaElement)_children[i]).Parent=this;
      }
    }
    /// <summary>
    /// Starts from Dup(), copies the file position, resets the state flags and sets the new parent.
    /// The child list is then rebuilt by cloning each child recursively with the copy as its
    /// parent, so the copy owns a separate tree.
    /// </summary>
    virtual public object Clone(ValdazaElement parentElement) {
      ValdazaElement newChild=(ValdazaElement)this.Dup();
      newChild.ValdazaFilePosition=this.ValdazaFilePosition;
      newChild.IsNeedCompilation=true;
      newChild.AlreadyVerify=false;
      newChild.CheckInProgress=false;
      newChild.Parent=parentElement;
      if(this._children!=null) {
        newChild._children=new UbiArrayList();
        for(int i=0;i<this._children.Count;i++) {
          ValdazaElement child=(ValdazaElement)((ValdazaElement)this._children[i]).Clone(newChild);
          newChild._children.Add(child);
        }
      }
      return newChild;
    }
    /// <summary>
    /// Compares by reference and returns the zero-based position, or -1 when the element is not a
    /// direct child.
    /// </summary>
    public int SearchIndex(ValdazaElement childElement) {
      int i=0;
      System.Collections.IEnumerator iEnum=GetChildrenEnumerator();
      while(iEnum.MoveNext()) {
        if(iEnum.Current==childElement) {
          return i;
        }
        i++;
      }
      return-1;
    }
    /// <summary>
    /// Factory for the abstract base type, with an empty tag name and an empty tag prefix.
    /// </summary>
    public static ValdazaElement.Factory FACTORY=new ValdazaElement.Factory("ValdazaElement",
                                                                    "",
                                                                    "",
                                                                    typeof(ValdazaElement));

    // Classe de description des attributs
    // ===================================
    [GlobalizedObject("Valdaza.Kernel.Core.CoreStrings.ValdazaCoreStringsBase")]
    public new class Factory : UbiSerializableObject.Factory {
      public readonly UbiValdazaProperty NameProperty;
      /// <summary>
      /// Registers the type with the server's world and defines the "name" property, which uses the
      /// string domain and the template-computed expression mode. IsAbstract is true and
      /// CreateObject throws, so this factory cannot create instances.
      /// </summary>
      public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :
          base(ValdazaServer.Server.World, name, tp) {
        NameProperty=new UbiValdazaProperty(this, "name", "name", UbiString.DefaultDomain, ValdazaExpressionModeEnum.TEMPLATE_COMPUTED);
        ValdazaTagName=valdazaTagName;
        ValdazaTagPrefix=valdazaTagPrefix;
      }
      public string ValdazaTagPrefix { get; }
      public string ValdazaTagName { get; }

      public override bool IsAbstract => true;

      public virtual bool IsEditEnabled => false;
      public override UbiSerializableObject CreateObject(object parent) {
        throw new UbiException(" class");
      }
    }
    public virtual bool IsThemeObject() {
      return false;
    }
    public virtual bool IsProductionOverloadable() {
      return false;
    }
    [Browsable(false)]
    [ReadOnly(true)]
    public bool CheckInProgress { get; set; }

    /// <summary>
    /// An expression is replaced by the result of its Recompile; any other value is returned
    /// unchanged.
    /// </summary>
    public static object Compile(string context, object objTarget, ProgCompileContext compileContext) {
      if(!(objTarget is UbiExpression)) {
        return objTarget;
      }
      return ((UbiExpression)objTarget).Recompile(compileContext);
    }
    public static UbiExpression GetExpression(object objTarget) {
      return objTarget as UbiExpression;
    }
    public static object Parse(string value) {
      bool isExpression=UbiValdazaProperty.NeedExpression(value);
      object result=null;
      if(value!=null) {
        // The text is normalised through MakeString. Non-expression text is first passed through
        // StringEncoder unless the server's NoEncodeS is set.
        if(isExpression||ValdazaServer.NoEncodeS) {
          value=MakeString(value);
        }else {
          value=MakeString(StringEncoder.Encode(value));
        }
      }
      if(isExpression) {
        UbiRawExpression expr=new UbiRawExpression();
        // A leading "=$", "=" or resource prefix is removed before the rest becomes the formula,
        // so "=a+b" stores the formula "a+b".
        if(value.StartsWith("=$")) {
          value=UbiString.SubString(value, 2);
        }else if(value.StartsWith("=")) {
          value=UbiString.SubString(value, 1);
        }else if(value.StartsWith(ProgsStrings.PROG_RESOURCE_PREFIX)) {
          value=UbiString.SubString(value, ProgsStrings.PROG_RESOURCE_PREFIX.Length);
        }
        expr.ExpressionFormula=value;
        result=expr;
      }else if(UbiInteger.IsBoxed(value)) {
        result=UbiInteger.Box(UbiInteger.Unbox(value));
      }else if(UbiDouble.IsBoxed(value)) {
        result=UbiDouble.Box(UbiDouble.Unbox(value));
      }else if(UbiSingle.IsBoxed(value)) {
        result=UbiSingle.Box(UbiSingle.Unbox(value));
      }else {
        result=value;
      }
      return result;
    }
    /// <summary>
    /// Reverse of Parse for expressions: "=" plus the formula. Other values use ToString, and null
    /// stays null.
    /// </summary>
    public string Format(object param) {
      if(param==null) {
        return null;
      }
      if(param is UbiExpression) {
        UbiExpression expr=(UbiExpression)param;
        return "="+expr.ExpressionFormula;
      }
      return param.ToString();
    }
    static public string MakeString(string val) {
      return StringUnifier.MakeString(val);
    }
  }

}

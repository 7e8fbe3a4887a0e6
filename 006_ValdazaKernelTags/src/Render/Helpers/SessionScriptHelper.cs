/*
 * Provides the "session" script helper. Its Init fills the shared sub-expression table with three
 * kinds of entry: assignable session variables, one-argument modifier methods that each write one
 * of those variables, and built-in method declarations covering evaluation, redirection, popup
 * data, widget state, rendering and session lifetime. Every declaration has no script body and
 * does its work in a GetValuei override. That override reads the ProgEvalContext from the
 * SbfContext and acts on its Session or RenderingContext. All entries are registered first and
 * then recompiled together at the end of Init, so the ordering inside Init matters.
 */
using System;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Tags.Progs;
using Valdaza.Kernel.Tags.Progs.Helpers;
using Valdaza.Kernel.Tags.Progs.Scripting;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Operation;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Tools.StringHelpers;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Domains;
using Valdaza.Kernel.Core.Globalization;


namespace Valdaza.Kernel.Tags.Render.Helpers
{
 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper 
 // -------------------------------------------------------------
 public class SessionScriptHelper : ScriptHelper
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper:SessionScriptHelper 
  // -------------------------------------------------------------
  public SessionScriptHelper (
  ) : base ("session")
  {
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper:Init 
  // -------------------------------------------------------------
  public override void Init (
   ProgCompileContext pCtx
  )
  {
   // add all the session properties:
   AddSessionVariable("Page");
   // Each call registers a SessionProperty under the name, so "session.Language" reads and writes
   // the session property "Language".
   AddSessionVariable("Language");
   AddSessionVariable("LanguageCountry");
   AddSessionVariable("LanguageVariant");
   AddSessionVariable("Debug");
   AddSessionVariable("ThemeName");
   AddSessionVariable("ThemeColor");
   AddSessionVariable("Section");
   AddSessionVariable("OldSection");
   // Two session variables take their names from resource-string constants rather than literals.
   AddSessionVariable(ValdazaResourceStrings.BeforeActionHook);
   AddSessionVariable(ValdazaResourceStrings.GlobalMessage);

   // session modifiers:
   AddSessionModifier(pCtx, "GoSection", "Section");
   // Each modifier is a method that writes the named session variable. For example,
   // "session.GoPage(x)" stores x in the "Page" property, just as assigning "session.Page" would.
   AddSessionModifier(pCtx, "GoPage", "Page");
   AddSessionModifier(pCtx, "ChangeLanguage", "Language");
   AddSessionModifier(pCtx, "ChangeLanguageCountry", "LanguageCountry");
   AddSessionModifier(pCtx, "ChangeLanguageVariant", "LanguageVariant");
   AddSessionModifier(pCtx, "ChangeTheme", "ThemeName");
   AddSessionModifier(pCtx, "ChangeThemeColor", "ThemeColor");

   // some other properties:
   AddExpression("FormErrors", new FormErrorsProperty());

   // now the methods:
   AddMethod(new GetAsyncContextMethod(null, pCtx));
   // Each declaration is keyed by the script name passed to its base constructor, not by its class
   // name. GetStateMethod, for instance, is reached as "session.GetState".
   AddMethod(new GetStateMethod(null, pCtx));
   AddMethod(new GetWidgetStateMethod(null, pCtx));
   AddMethod(new GetPopupParamMethod(null, pCtx));
   AddMethod(new EvaluateMethod(null, pCtx));
   AddMethod(new RedirectMethod(null, pCtx));
   AddMethod(new GetValdazaSessionMethod(null, pCtx));
   AddMethod(new PopupSourceMethod(null, pCtx));
   AddMethod(new PopupOutputMethod(null, pCtx));
   AddMethod(new GetFilterMethod(null, pCtx));
   AddMethod(new RenderMethod(null, pCtx));
   AddMethod(new RenderThisMethod(null, pCtx));
   AddMethod(new ResetSessionVariablesMethod(null, pCtx));
   AddMethod(new AbandonMethod(null, pCtx));
   AddMethod(new MailCurrentPageMethod(null, pCtx));
   AddMethod(new MailPageMethod(null, pCtx));
   AddMethod(new GetSessionContext(null, pCtx));
   AddMethod(new IsPrintingContext(null, pCtx));
   AddMethod(new GetSubSectionMethod(null, pCtx));
   AddMethod(new SetSubSectionMethod(null, pCtx));
   AddMethod(new GetTabViewMethod(null, pCtx));
   AddMethod(new SetTabViewMethod(null, pCtx));
   AddMethod(new GetCurrentSelectMenuNode(null, pCtx));
   AddMethod(new SetCurrentSelectMenuNode(null, pCtx));
   // Registration must finish before the compile step that follows, because CompileSubExpressions
   // recompiles only the entries present at that moment.
   AddMethod(new GetActionFromItem(null, pCtx));

   // compile the sub expressions:
   CompileSubExpressions(pCtx);
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper:AddSessionModifier 
  // -------------------------------------------------------------
  protected void AddSessionModifier (
   ProgCompileContext pCtx,
   string methodName,
   string varName
  )
  {
   // The modifier is created with no parent and registered under the method name, so the method
   // name is what scripts call.
   SessionModifier prop = new SessionModifier(null, pCtx, methodName, varName);
   AddExpression(methodName, prop);
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper:AddMethod 
  // -------------------------------------------------------------
  protected void AddMethod (
   MethodDeclaration decl
  )
  {
   // The declaration's own Name becomes the table key.
   AddExpression(decl.Name, decl);
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.SessionModifier 
 // -------------------------------------------------------------
 internal sealed class SessionModifier : MethodDeclaration
 {
  private readonly Parameter _param;
  /// <summary>
  /// This is the session property that the modifier writes.
  /// </summary>
  private readonly string _pName;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.SessionModifier:SessionModifier 
  // -------------------------------------------------------------
  public SessionModifier (
   ScriptExpression parent,
   ProgCompileContext context,
   string methodName,
   string pName) : base (null, parent, 0, context, methodName, "string")
  {
   // The single string argument supplies the new value.
   _param = CreateParameter(context, "param", UbiString.DefaultDomain);
   // No script body is attached; evaluation is handled by GetValuei below.
   _body = null;
   _pName = pName;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.SessionModifier:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   object val = _param.GetValue(context);
   // Anything other than a string fails here, including null, so a modifier cannot clear a
   // variable. Assigning the session variable directly can clear it, because SessionProperty
   // passes null through.
   if ( !(val is string) )
   {
    throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_INVALID_EVALUATION_SOURCE);
   }
   pCtx.Session.SetProperties(_pName, (string)val);
   // The method is declared to return a string but always returns null after the write.
   return null;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.EvaluateMethod 
 // -------------------------------------------------------------
 internal sealed class EvaluateMethod : MethodDeclaration
 {
  private readonly Parameter _param;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.EvaluateMethod:EvaluateMethod 
  // -------------------------------------------------------------
  public EvaluateMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "Evaluate", "string")
  {
   // The single argument is the source text of the expression to evaluate.
   _param = CreateParameter(context, "evalSt", UbiString.DefaultDomain);
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.EvaluateMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   object val = _param.GetValue(context);
   if ( !(val is string) )
   {
    throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_INVALID_EVALUATION_SOURCE);
   }
   string evalSt = (string)val;
   // A leading "=" is stripped first. For example, "=a+b" becomes "a+b" before compilation.
   if ( evalSt.StartsWith("=") )
   {
    evalSt = UbiString.SubString(evalSt, 1);
   }
   // The "$" test runs after the "=" strip, so "=$..." is decoded as well. The whole string,
   // including its leading "$", is passed to Decode64.
   if ( evalSt.StartsWith("$") )
   {
    evalSt = ValdazaStringHelper.Decode64(evalSt);
   }
   // The text is compiled at evaluation time against the evaluation's compile context, every time
   // the method runs. A null compilation result makes the call return null.
   UbiExpression expression = pCtx.CompileContext.Compile(evalSt);
   if ( null == expression )
   {
    return null;
   }
   // The compiled expression runs in the caller's context with the caller's this object, so it
   // sees the same variables as the calling script.
   return expression.GetValue(context, thisObj);
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.RedirectMethod 
 // -------------------------------------------------------------
 internal sealed class RedirectMethod : MethodDeclaration
 {
  private readonly Parameter _param;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.RedirectMethod:RedirectMethod 
  // -------------------------------------------------------------
  public RedirectMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "Redirect", "string")
  {
   _param = CreateParameter(context, "evalSt", UbiString.DefaultDomain);
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.RedirectMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   object val = _param.GetValue(context);
   if ( !(val is string) )
   {
    // A non-string target, including null, is rejected before the connector is called.
    throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_INVALID_EVALUATION_SOURCE);
   }
   // The redirect is delegated to the session's connector, and the method returns null.
   pCtx.Session.ValdazaConnector.Redirect((string)val);
   return null;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.GetSessionContext 
 // -------------------------------------------------------------
 internal sealed class GetSessionContext : MethodDeclaration
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.GetSessionContext:GetSessionContext 
  // -------------------------------------------------------------
  public GetSessionContext (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "GetSessionContext", "UbiHttpSession.Context")
  {
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.GetSessionContext:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   ValdazaSession valdazaSession = pCtx.Session;
   // The site's name, not a page identifier, is the key passed to the connector's GetContext.
   string pageName = valdazaSession.Site.SiteName;
   return valdazaSession.ValdazaConnector.GetContext(pageName);
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.IsPrintingContext 
 // -------------------------------------------------------------
 internal sealed class IsPrintingContext : MethodDeclaration
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.IsPrintingContext:IsPrintingContext 
  // -------------------------------------------------------------
  public IsPrintingContext (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "IsPrintingContext", "boolean")
  {
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.IsPrintingContext:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   ValdazaSession valdazaSession = pCtx.Session;
   // The method only checks whether a print context is open; the context itself is not used
   // further.
   ValdazaSubSessionPrintContext printCtx = (ValdazaSubSessionPrintContext)valdazaSession.GetOpenContext(typeof(ValdazaSubSessionPrintContext), false );
   if ( null != printCtx )
   {
    // The result is an UbiBoolean value rather than a C# bool.
    return UbiBoolean.True;
   }
   return UbiBoolean.False;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.GetValdazaSessionMethod 
 // -------------------------------------------------------------
 internal sealed class GetValdazaSessionMethod : MethodDeclaration
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.GetValdazaSessionMethod:GetValdazaSessionMethod 
  // -------------------------------------------------------------
  public GetValdazaSessionMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "GetValdazaSession", "ValdazaSession")
  {
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.GetValdazaSessionMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   // The live session object is returned to the script.
   return pCtx.Session;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.GetAsyncContextMethod 
 // -------------------------------------------------------------
 internal sealed class GetAsyncContextMethod : MethodDeclaration
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.GetAsyncContextMethod:GetAsyncContextMethod 
  // -------------------------------------------------------------
  public GetAsyncContextMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "GetAsyncContext", "ValdazaSubSessionAsyncContext")
  {
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.GetAsyncContextMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   // The result may be null when the session has no async context; that is passed on unchanged.
   return pCtx.Session.AsyncContext;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.FormErrorsProperty 
 // -------------------------------------------------------------
 internal sealed class FormErrorsProperty : UbiExpression
 {
  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.FormErrorsProperty:Format 
  // -------------------------------------------------------------
  public override string Format (
   bool exact
  )
  {
   return "formErrors";
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.FormErrorsProperty:GetValue 
  // -------------------------------------------------------------
  protected internal override object GetValue (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   // The property is read-only from scripts, since it defines no SetValue; it returns the
   // session's current form-error container.
   return pCtx.Session.FormErrors;
  }

  // ---------------------------------
  //  --- PROPERTY: SessionScriptHelper.FormErrorsProperty:Domain 
  // ---------------------------------
  public override UbiDomain Domain
  {
   get
   {
    // The domain is derived from the container type so that scripts can access its members.
    return UbiDomain.ForType(typeof(UbiErrorContainer));
   }
  }

  // ---------------------------------
  //  --- PROPERTY: SessionScriptHelper.FormErrorsProperty:ThisDomain 
  // ---------------------------------
  public override UbiDomain ThisDomain
  {
   get
   {
    return null;
   }
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.GetStateMethod 
 // -------------------------------------------------------------
 internal sealed class GetStateMethod : MethodDeclaration
 {
  private readonly Parameter _widgetName;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.GetStateMethod:GetStateMethod 
  // -------------------------------------------------------------
  public GetStateMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "GetState", "ValdazaState")
  {
   // Only the widget name is taken; the secondary key is always null here.
   _widgetName = CreateParameter(context, "widgetName", UbiString.DefaultDomain);
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.GetStateMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   string widgetName = (string)_widgetName.GetValue(context);
   // This is equivalent to GetWidgetState(widgetName, null) and resolves against the current
   // rendering context.
   return pCtx.Session.StateManager.GetWidgetState(pCtx.RenderingContext, widgetName, null);
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.GetWidgetStateMethod 
 // -------------------------------------------------------------
 internal sealed class GetWidgetStateMethod : MethodDeclaration
 {
  private readonly Parameter _widgetName;
  private readonly Parameter _secondaryKey;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.GetWidgetStateMethod:GetWidgetStateMethod 
  // -------------------------------------------------------------
  public GetWidgetStateMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "GetWidgetState", "ValdazaState")
  {
   _widgetName = CreateParameter(context, "widgetName", UbiString.DefaultDomain);
   // The second argument distinguishes several states stored for the same widget.
   _secondaryKey = CreateParameter(context, "secondaryKey", UbiString.DefaultDomain);
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.GetWidgetStateMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   string widgetName = (string)_widgetName.GetValue(context);
   // Both casts throw on a non-string argument; null passes through as null.
   string secondaryKey = (string)_secondaryKey.GetValue(context);
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   return pCtx.Session.StateManager.GetWidgetState(pCtx.RenderingContext, widgetName, secondaryKey);
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.GetPopupParamMethod 
 // -------------------------------------------------------------
 internal sealed class GetPopupParamMethod : MethodDeclaration
 {
  private readonly Parameter _parameter;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.GetPopupParamMethod:GetPopupParamMethod 
  // -------------------------------------------------------------
  public GetPopupParamMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "GetPopupParam", "object")
  {
   _parameter = CreateParameter(context, "paramName", UbiString.DefaultDomain);
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.GetPopupParamMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   // Both the context lookup and the parameter evaluation happen before the null check, so the
   // argument is evaluated even when no popup is open.
   ValdazaSubSessionPopupContext ctx = (ValdazaSubSessionPopupContext)pCtx.Session.GetOpenContext(typeof(ValdazaSubSessionPopupContext), true);
   string param = (string)_parameter.GetValue(context);
   if ( null == ctx )
   {
    return null;
   }
   UbiExpression expr = ctx.GetPopupParam("", param);
   if ( null == expr )
   {
    return null;
   }
   // The parameter is evaluated with a null this object, unlike popup.<name>, which uses the
   // popup's ThisObj.
   return expr.GetValue(context, null);
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.PopupSourceMethod 
 // -------------------------------------------------------------
 internal sealed class PopupSourceMethod : MethodDeclaration
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.PopupSourceMethod:PopupSourceMethod 
  // -------------------------------------------------------------
  public PopupSourceMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "PopupSourceValue", "string")
  {
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.PopupSourceMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   // The method returns the popup's source value, or null when no popup context is open.
   ValdazaSubSessionPopupContext ctx = (ValdazaSubSessionPopupContext)pCtx.Session.GetOpenContext(typeof(ValdazaSubSessionPopupContext), true);
   if ( null != ctx )
   {
    return ctx.PopupSourceValue;
   }
   return null;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.PopupOutputMethod 
 // -------------------------------------------------------------
 internal sealed class PopupOutputMethod : MethodDeclaration
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.PopupOutputMethod:PopupOutputMethod 
  // -------------------------------------------------------------
  public PopupOutputMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "PopupOutputValue", "string")
  {
    _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.PopupOutputMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   // The method returns the popup's output value, or null when no popup context is open.
   ValdazaSubSessionPopupContext ctx = (ValdazaSubSessionPopupContext)pCtx.Session.GetOpenContext(typeof(ValdazaSubSessionPopupContext), true);
   if ( null != ctx )
   {
    return ctx.PopupOutputValue;
   }
   return null;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.GetFilterMethod 
 // -------------------------------------------------------------
 internal sealed class GetFilterMethod : MethodDeclaration
 {
  private readonly Parameter _parameter;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.GetFilterMethod:GetFilterMethod 
  // -------------------------------------------------------------
  public GetFilterMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "GetFilter", "string")
  {
   // The argument is declared as a plain object; the type is checked only at runtime by the cast
   // below.
   _parameter = CreateParameter(context, "container", UbiCSharpObject.ObjectDomain);
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.GetFilterMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   // The argument must be an ValdazaProg; anything else fails the cast, and null fails when its script
   // is read.
   ValdazaProg prog = (ValdazaProg)_parameter.GetValue(context);
   // The filter is computed from the prog's script in the current evaluation context.
   return ValdazaHelper.GetFilter(prog.Script, context);
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.RenderMethod 
 // -------------------------------------------------------------
 internal sealed class RenderMethod : MethodDeclaration
 {
  private readonly Parameter _parameter;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.RenderMethod:RenderMethod 
  // -------------------------------------------------------------
  public RenderMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "Render", "void")
  {
   _parameter = CreateParameter(context, "resource", UbiString.DefaultDomain);
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.RenderMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   // The argument is the identifier of a page resource. The cast throws on a non-string argument.
   string pageId = (string)_parameter.GetValue(context);
#pragma warning disable 612
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   // The identifier is looked up as a page resource through the current compile and evaluation
   // contexts.
   ValdazaElement element = ValdazaRenderChainedElement.GetResource(pCtx.CompileContext, pCtx, pageId, ValdazaResourceStrings.PAGE_RESOURCE, true, null);
   // Only a valdaza_page may be rendered. Any other element, or a null lookup result, raises
   // ERR_RENDER_BAD_ELEMENT at this declaration's file position.
   if ( !(element is valdaza_page) )
   {
    throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_RENDER_BAD_ELEMENT, _filePosition);
   }
   // The page is rendered inline into the current rendering context, using that context's engine.
   pCtx.RenderingContext.RenderEngine.Render(pCtx.RenderingContext, (ValdazaRenderElement)element);
#pragma warning restore 612
   return null;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.RenderThisMethod 
 // -------------------------------------------------------------
 internal sealed class RenderThisMethod : MethodDeclaration
 {
  private readonly Parameter _parameter;
  private readonly Parameter _thisObjParameter;
  private readonly Parameter _thisTypeParameter;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.RenderThisMethod:RenderThisMethod 
  // -------------------------------------------------------------
  public RenderThisMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "RenderThis", "void")
  {
   _parameter = CreateParameter(context, "resource", UbiString.DefaultDomain);
   // Both the this object and the this type are untyped objects, passed unchanged to the push
   // calls.
   _thisObjParameter = CreateParameter(context, "thisObj", UbiCSharpObject.ObjectDomain);
   _thisTypeParameter = CreateParameter(context, "thisType", UbiCSharpObject.ObjectDomain);
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.RenderThisMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   string pageId = (string)_parameter.GetValue(context);
   var thisObjVal = _thisObjParameter.GetValue(context);
   var thisTypeVal = _thisTypeParameter.GetValue(context);
#pragma warning disable 612
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   ProgCompileContext compileContext = pCtx.CompileContext;
   // The type is pushed on the compile context and the object on the evaluation context before the
   // resource is resolved. The page is therefore compiled and rendered with them as its "this".
   compileContext.PushThisType(thisTypeVal);
   pCtx.PushThis(thisObjVal);
   try
   {
    // The lookup, type check and render are the same as in Render, but run inside the pushed
    // scope.
    ValdazaElement element = ValdazaRenderChainedElement.GetResource(pCtx.CompileContext, pCtx, pageId, ValdazaResourceStrings.PAGE_RESOURCE, true, null);
    if ( !(element is valdaza_page) )
    {
     throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_RENDER_BAD_ELEMENT, _filePosition);
    }
    pCtx.RenderingContext.RenderEngine.Render(pCtx.RenderingContext, (ValdazaRenderElement)element);
   }
   finally
   {
    // The two pops run in reverse order of the pushes and run even when rendering throws, which
    // keeps both stacks balanced for the caller.
    pCtx.PopThis();
    compileContext.PopThisType();
   }
#pragma warning restore 612
   return null;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.ResetSessionVariablesMethod 
 // -------------------------------------------------------------
 internal sealed class ResetSessionVariablesMethod : MethodDeclaration
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.ResetSessionVariablesMethod:ResetSessionVariablesMethod 
  // -------------------------------------------------------------
  public ResetSessionVariablesMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "ResetSessionVariables", "void")
  {
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.ResetSessionVariablesMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
#pragma warning disable 612
   // Resetting is delegated entirely to the session, and the method returns null.
   pCtx.Session.ResetSessionVariables();
#pragma warning restore 612
   return null;
  }
 }

 // -------------------------------------------------------------
 //  --- CLASS: SessionScriptHelper.AbandonMethod 
 // -------------------------------------------------------------
 internal sealed class AbandonMethod : MethodDeclaration
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: SessionScriptHelper.AbandonMethod:AbandonMethod 
  // -------------------------------------------------------------
  public AbandonMethod (
   ScriptExpression parent,
   ProgCompileContext context) : base (null, parent, 0, context, "Abandon", "void")
  {
   _body = null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: SessionScriptHelper.AbandonMethod:GetValuei 
  // -------------------------------------------------------------
  protected override object GetValuei (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
#pragma warning disable 612
   // Authorization is withdrawn before the session is abandoned, so the session is already
   // unauthorized if the connector call throws.
   pCtx.Session.IsAuthorized = false;
#pragma warning restore 612
   // Abandonment is delegated to the connector, and the method returns null.
   pCtx.Session.ValdazaConnector.AbandonSession();
   return null;
  }
 }
}

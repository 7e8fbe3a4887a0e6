/*
 * Exposes a script helper named "popup" whose members read the state of the popup currently open
 * in the session. Name resolution runs in three steps: an entry registered in the base class table
 * wins, "popupResult" becomes an expression returning the popup's result, and every other name
 * becomes a popup-parameter lookup. The expressions are built at compile time and do their work
 * only at evaluation. Each fetches the session's open popup context at that point, and each yields
 * null when no popup context is open.
 */
using System;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Compiler;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;


namespace Valdaza.Kernel.Tags.Render.Helpers
{
 // -------------------------------------------------------------
 //  --- CLASS: PopupScriptHelper 
 // -------------------------------------------------------------
 public class PopupScriptHelper : ScriptHelper
 {
  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: PopupScriptHelper:PopupScriptHelper 
  // -------------------------------------------------------------
  public PopupScriptHelper (
  ) : base ("popup")
  {
  }

  // -------------------------------------------------------------
  //  --- METHOD: PopupScriptHelper:Init 
  // -------------------------------------------------------------
  public override void Init (
   ProgCompileContext pCtx
  )
  {
   // compile the sub expressions:
   CompileSubExpressions(pCtx);
  }

  // -------------------------------------------------------------
  //  --- METHOD: PopupScriptHelper:ResolveSubName 
  // -------------------------------------------------------------
  public override UbiExpression ResolveSubName (
   ProgCompileContext pCtx,
   string name
  )
  {
   // The base lookup comes first, so a sub-expression registered in the shared table takes
   // precedence over the popup-specific names below.
   UbiExpression ret = base.ResolveSubName(pCtx, name);
   if ( null != ret )
   {
    return ret;
   }

   // is this popup related?
   if ( name.Equals("popupResult") )
   {
    // A fresh expression is returned on each resolution; it carries no state, so instances are
    // interchangeable.
    return new GetPopupResult();
   }
   // is this a popup parameter?
   ret = pCtx.Scope.LookupLocalVariable(name);
   // The parameter's type defaults to string. If a local variable with the same name is in scope,
   // its domain is used instead. For example, "count" with a numeric local "count" yields a
   // numeric-typed parameter. This branch never returns null, so any unrecognised name resolves to
   // a popup parameter.
   UbiDomain domain = pCtx.ResolveType("string");
   if ( null != ret )
   {
    domain = ret.Domain;
   }
   // The name is kept only for the runtime lookup; nothing checks at compile time that the popup
   // defines such a parameter.
   return new GetPopupParam(name, domain);
  }

  // -------------------------------------------------------------
  //  --- CLASS: PopupScriptHelper.GetPopupResult 
  // -------------------------------------------------------------
  private sealed class GetPopupResult : UbiExpression
  {
   /// <summary>
   /// The formatted text is fixed and does not depend on any state.
   /// </summary>
   public override string Format (
    bool exact
   )
   {
    return "popupResult";
   }

   protected internal override object GetValue (
    SbfContext context,
    object thisObj
   )
   {
    ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
    // The session is asked for the open popup context at evaluation time, so the same compiled
    // expression follows whichever popup is current.
    ValdazaSubSessionPopupContext ctx = (ValdazaSubSessionPopupContext)pCtx.Session.GetOpenContext(typeof(ValdazaSubSessionPopupContext), true);
    if ( null == ctx )
    {
     return null;
    }
    return ctx.PopupResult;
   }

   // ---------------------------------
   //  --- PROPERTY: PopupScriptHelper.GetPopupResult:Domain 
   // ---------------------------------
   public override UbiDomain Domain
   {
    get
    {
     return UbiString.DefaultDomain;
    }
   }

   // ---------------------------------
   //  --- PROPERTY: PopupScriptHelper.GetPopupResult:ThisDomain 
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
  //  --- CLASS: PopupScriptHelper.GetPopupParam 
  // -------------------------------------------------------------
  private sealed class GetPopupParam : UbiExpression
  {
   /// <summary>
   /// The parameter is looked up by this name when the expression is evaluated.
   /// </summary>
   private readonly string _parameterName;

   public GetPopupParam(
    string parameterName,
    UbiDomain domain
   )
   {
    _parameterName = parameterName;
    // The domain is fixed at construction by ResolveSubName and is exposed read-only through the
    // Domain property.
    Domain = domain;
   }

   public override string Format (
    bool exact
   )
   {
    // Every popup parameter formats as the same text, whatever its name.
    return "popupParam";
   }

   protected internal override object GetValue (
    SbfContext context,
    object thisObj
   )
   {
    ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
    ValdazaSubSessionPopupContext ctx = (ValdazaSubSessionPopupContext)pCtx.Session.GetOpenContext(typeof(ValdazaSubSessionPopupContext), true);
    // A null popup context short-circuits through the null-conditional, so the method returns null
    // instead of throwing.
    UbiExpression expr = ctx?.GetPopupParam("", _parameterName);
    if ( null == expr )
    {
     return null;
    }
    // The parameter expression is evaluated against the popup's own this object, not the caller's
    // thisObj.
    return expr.GetValue(context, ctx.ThisObj);
   }

   // ---------------------------------
   //  --- PROPERTY: PopupScriptHelper.GetPopupParam:Domain 
   // ---------------------------------
   public override UbiDomain Domain { get; }

   // ---------------------------------
   //  --- PROPERTY: PopupScriptHelper.GetPopupParam:ThisDomain 
   // ---------------------------------
   public override UbiDomain ThisDomain
   {
    get
    {
     return null;
    }
   }
  }
 }
}

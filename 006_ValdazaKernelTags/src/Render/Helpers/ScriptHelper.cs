/*
 * Provides the base for script helpers: named objects that scripts reach by a single identifier
 * and whose properties and methods come from a name-keyed table of sub-expressions. During
 * compilation the helper answers three queries. ResolveName recognises the helper's own name and
 * returns the helper. MakePropertyGet and MakeMethodCall then turn "helper.member" into the stored
 * sub-expression, or into a method call on it. Subclasses fill the table through AddExpression,
 * usually in Init, and then call CompileSubExpressions. All table access is serialised on the
 * table's SyncRoot. SessionProperty is a reusable expression that maps a script property onto a
 * session property of the same name.
 */
using Valdaza.Kernel.Core.CoreElements;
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
using System;


namespace Valdaza.Kernel.Tags.Render.Helpers
{
 // -------------------------------------------------------------
 //  --- CLASS: ScriptHelper 
 // -------------------------------------------------------------
 public class ScriptHelper : UbiValdazaExpression, ICompileContextExtender
 {
  // list of sub expressions:
  private readonly UbiHashtable _expression;
  /// <summary>
  /// This is the identifier scripts use to reach the helper, such as "popup" or "session" in the
  /// subclasses.
  /// </summary>
  private readonly string _scriptHelperName;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: ScriptHelper:ScriptHelper 
  // -------------------------------------------------------------
  public ScriptHelper (
   string scriptHelperName
  )
  {
   // The table starts empty. Entries appear only through AddExpression, and AddSessionVariable
   // also goes through it.
   _expression = new UbiHashtable();
   _scriptHelperName = scriptHelperName;
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:Init 
  // -------------------------------------------------------------
  public virtual void Init (
   ProgCompileContext pCtx
  )
  {
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:ResolveName 
  // -------------------------------------------------------------
  public virtual UbiExpression ResolveName (
   ProgCompileContext pCtx,
   string name
  )
  {
   // is this us?
   if ( name.Equals(_scriptHelperName) )
   {
    // The helper returns itself so that later member access on the result reaches MakePropertyGet
    // and MakeMethodCall with target equal to this helper.
    return this;
   }
   return null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:ResolveSubName 
  // -------------------------------------------------------------
  public virtual UbiExpression ResolveSubName (
   ProgCompileContext pCtx,
   string name
  )
  {
   // The lookup runs under the same lock as additions and recompilation. A name that is not
   // registered yields null, which subclasses treat as "not handled here".
   lock ( _expression.SyncRoot )
   {
    return (UbiExpression)_expression[name];
   }
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:CompileSubExpressions 
  // -------------------------------------------------------------
  public virtual void CompileSubExpressions (
   ProgCompileContext compileContext
  )
  {
   // The whole pass runs under the lock, so no entry can be added while recompilation is in
   // progress. Entries added after this call are not recompiled by it.
   lock ( _expression.SyncRoot )
   {
    var en = _expression.Values.GetEnumerator();
    while ( en.MoveNext() )
    {
     ((UbiExpression)en.Current).Recompile(compileContext);
    }
   }
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:GetValue 
  // -------------------------------------------------------------
  protected internal override object GetValue (
   SbfContext context,
   object thisObj
  )
  {
   // The helper itself evaluates to null. It serves only as a prefix for member access.
   return null;
  }

  // ---------------------------------
  //  --- PROPERTY: ScriptHelper:Domain 
  // ---------------------------------
  public override UbiDomain Domain
  {
   get
   {
    return null;
   }
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:Format 
  // -------------------------------------------------------------
  public override string Format (
   bool exact
  )
  {
   return "<ScriptHelper>";
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:AddExpression 
  // -------------------------------------------------------------
  protected void AddExpression (
   string name,
   UbiExpression expression
  )
  {
   lock ( _expression.SyncRoot )
   {
    _expression[name] = expression;
   }
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:AddSessionVariable 
  // -------------------------------------------------------------
  protected UbiExpression AddSessionVariable (
   string name
  )
  {
   SessionProperty prop = new SessionProperty(name);
   AddExpression(name, prop);
   return prop;
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:MakeGlobalMethodCall 
  // -------------------------------------------------------------
  public UbiExpression MakeGlobalMethodCall (
   UbiCompilationContext compileContext,
   string methodName,
   UbiExpression[] args
  )
  {
   // The helper contributes no global functions; returning null leaves the call for other
   // resolvers.
   return null;
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:MakePropertyGet 
  // -------------------------------------------------------------
  public UbiExpression MakePropertyGet (
   UbiCompilationContext compileContext,
   UbiExpression target,
   string name
  )
  {
   // Member access on anything other than this helper is declined with null, so other extenders
   // can resolve it.
   if (target != this)
   {
    return null;
   }
   return ResolveSubName((ProgCompileContext)compileContext, name);
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:MakeMethodCall 
  // -------------------------------------------------------------
  public UbiExpression MakeMethodCall (
   UbiCompilationContext compileContext,
   UbiExpression target,
   string name,
   UbiExpression[] args
  )
  {
   if (target != this)
   {
    return null;
   }
   // The sub-name must resolve to a MethodDeclaration, otherwise the cast throws. A name that is
   // not registered passes a null declaration into the call expression.
   return new UbiValdazaMethodExpression((MethodDeclaration)ResolveSubName((ProgCompileContext)compileContext, name), args);
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper:AllocOperation 
  // -------------------------------------------------------------
  public ValdazaBaseOperation AllocOperation (
   ProgCompileContext pCtx,
   string operationName,
   object parameter
  )
  {
   // The helper allocates no operations.
   return null;
  }

 }


 // -------------------------------------------------------------
 //  --- CLASS: ScriptHelper.SessionProperty 
 // -------------------------------------------------------------
 internal sealed class SessionProperty : UbiExpression
 {
  /// <summary>
  /// This is both the session property key and the text the expression formats to.
  /// </summary>
  private readonly string _pName;

  // -------------------------------------------------------------
  //  --- CONSTRUCTOR: ScriptHelper.SessionProperty:SessionProperty 
  // -------------------------------------------------------------
  public SessionProperty (
   string pName
  )
  {
   _pName = pName;
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper.SessionProperty:Format 
  // -------------------------------------------------------------
  public override string Format (
   bool exact
  )
  {
   return _pName;
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper.SessionProperty:GetValue 
  // -------------------------------------------------------------
  protected internal override object GetValue (
   SbfContext context,
   object thisObj
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   // The value is read from the session at each evaluation, so it reflects assignments made
   // earlier in the same session.
   return pCtx.Session.GetProperties(_pName, false);
  }

  // -------------------------------------------------------------
  //  --- METHOD: ScriptHelper.SessionProperty:SetValue 
  // -------------------------------------------------------------
  protected internal override void SetValue (
   SbfContext context,
   object thisObj,
   object val
  )
  {
   ProgEvalContext pCtx = (ProgEvalContext)context.ExpressionContext;
   // Every assigned value is stored as its string form; a null value is passed on as null.
   pCtx.Session.SetProperties(_pName, val == null ? null : val.ToString());
  }

  // ---------------------------------
  //  --- PROPERTY: ScriptHelper.SessionProperty:Domain 
  // ---------------------------------
  public override UbiDomain Domain
  {
   get
   {
    // The property is typed as a string, which matches SetValue storing every value as a string.
    return UbiString.DefaultDomain;
   }
  }

  // ---------------------------------
  //  --- PROPERTY: ScriptHelper.SessionProperty:ThisDomain 
  // ---------------------------------
  public override UbiDomain ThisDomain
  {
   get
   {
    return null;
   }
  }

  // ---------------------------------
  //  --- PROPERTY: ScriptHelper.SessionProperty:IsAssignable 
  // ---------------------------------
  public override bool IsAssignable
  {
   get
   {
    // Marking the expression assignable allows scripts to write to it, which routes to SetValue.
    return true;
   }
  }

 }
}

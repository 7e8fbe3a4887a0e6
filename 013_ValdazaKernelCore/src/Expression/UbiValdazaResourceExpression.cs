/*
 * Expression standing for a named, typed resource that formats as its resource name and cannot be
 * assigned. Both names go through ValdazaElement.MakeString, and the domain comes from the given
 * CLR type, not from the resource. GetCompileValue asks a compile context for the resource
 * directly. GetValue reaches that compile context and the session through the evaluation context,
 * fetches the resource, and then asks the session for the current variant of that resource.
 */
using System;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;


using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Core.Expression
{
public class UbiValdazaResourceExpression : UbiValdazaExpression
{
  public UbiValdazaResourceExpression( String resourceName, String resourceType, Type tp )
  {
    ResourceName = ValdazaElement.MakeString( resourceName );
    ResourceType = ValdazaElement.MakeString( resourceType );
    Domain = UbiDomain.ForType( tp );
  }

  public override string Format(bool exact)
  {
    return ResourceName;
  }

  public override UbiDomain Domain { get; }

  public object GetCompileValue( ProgCompileContext compileCx )
  {
    return compileCx.GetResource( ResourceType, ResourceName );
  }

  protected internal override object GetValue( SbfContext context, object thisObj )
  {
    // The cast assumes the expression context is a ProgEvalContext; any other type throws
    // InvalidCastException.
    ProgEvalContext evalContext = (ProgEvalContext)context.ExpressionContext;
    ProgCompileContext compileContext = evalContext.CompileContext;
    ValdazaSession session = evalContext.Session;
    ValdazaResource val = compileContext.GetResource( ResourceType, ResourceName );
    // Il faut pouvoir acceder a la variante specifique (pour evaluer la version de jscript).
    return (ValdazaResource)ValdazaSession.GetCurrentVariant( session, val );
  }

  public override bool IsAssignable => false;

  /// <summary>
  /// Always throws an internal error, in line with IsAssignable returning false.
  /// </summary>
  protected internal override void SetValue( SbfContext context, object thisObj, object val, bool isInitialAssign )
  {
    throw new UbiException( Globalization.EngineLocalizedStringsBase.ERR_INTERNAL_ERROR );
  }

  public String ResourceType { get; }
  public String ResourceName { get; }
}
}

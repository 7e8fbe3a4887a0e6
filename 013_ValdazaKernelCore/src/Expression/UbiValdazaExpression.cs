/*
 * Abstract base expression whose ThisDomain is null and whose Identifier is null unless a subclass
 * overrides it.
 */
using System;

using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.Expression
{
  public abstract class UbiValdazaExpression : UbiExpression
{
  public override UbiDomain ThisDomain => null;

  public virtual String Identifier => null;
}
}

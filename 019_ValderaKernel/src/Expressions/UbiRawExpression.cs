using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The text of an expression not compiled yet (ExpressionFormula); Recompile gives the
    /// compiled expression.
    /// </summary>
    public class UbiRawExpression : UbiExpression
    {
        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            throw new UbiException("The expression " + ExpressionFormula + " is not compiled");
        }
    }
}

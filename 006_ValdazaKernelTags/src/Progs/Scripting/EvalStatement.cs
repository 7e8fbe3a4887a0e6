/*
 * Wraps a single expression so it can stand as a statement in a Block. Compilation replaces the
 * raw expression with its compiled form. Evaluation, formatting, statement conversion,
 * abrupt-completion checks and operation propagation all delegate to that compiled expression.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;

using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Tags.Progs.Scripting
{   
    public sealed class EvalStatement : Statement
    {
        private object _exp;

        public EvalStatement(object source, Block parent, object expression) : base(source, parent)
        {
            _exp = expression;
        }

        #region ScriptExpression Override Implementation

        public override void CompileSubExpressions(ProgCompileContext compileContext)
        {
            _exp = ValdazaElement.Compile("EvalStatement@expression", _exp, compileContext);
        }
        #endregion

        #region ScriptStatement Implementation

        /// <summary>
        /// The expression's result is returned unchanged. Inside a Block, a non-void result
        /// therefore ends the block.
        /// </summary>
        protected override object GetValuei(SbfContext context, object thisObj)
        {
            return ValdazaElement.GetExpression(_exp).GetValue(context, thisObj);
        }

        /// <summary>
        /// Returns the wrapped expression's own statement form, not this wrapper.
        /// </summary>
        public override UbiExpression MakeStatement()
        {
            return ValdazaElement.GetExpression(_exp).MakeStatement();
        }
        #endregion

        #region ScriptExpression Override Implementation

        public override string Debugstring(int indent)
        {
            var str = new System.Text.StringBuilder(200);

            str.Append(ScriptExpression.MkIndent(indent));
            str.Append("Eval: expression = (");
            str.Append(ValdazaElement.GetInitialValue(_exp));
            str.Append(")\n");
            return str.ToString();
        }

        public override string Format(bool exact)
        {
            return ValdazaElement.GetExpression(_exp).Format(exact);
        }

        /// <summary>
        /// The statement completes abruptly exactly when its expression does.
        /// </summary>
        public override bool CheckAbruptCompletion()
        {
            return ValdazaElement.GetExpression(_exp).CheckAbruptCompletion();
        }

        #region UbiOperation (experimental)
        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            return operation.ApplyTo(ValdazaElement.GetExpression(_exp), parameter);
        }
        #endregion
        #endregion
    }
}

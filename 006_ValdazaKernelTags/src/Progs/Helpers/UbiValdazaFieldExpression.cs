/*
 * Handles reading and writing a named field of a prog resource. It holds the resource expression
 * and the field name, and fixes its domain when constructed. At each get, set or constraint
 * request it evaluates the target, compiles the resulting prog, resolves the name in the prog's
 * script, and forwards the call to that declaration. When the target does not yield a prog, reads
 * give null and writes and constraints do nothing.
 */
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Tags.Progs.Scripting;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Progs.Helpers
{
    public class UbiValdazaFieldExpression : UbiValdazaExpression
    {
        private readonly UbiValdazaResourceExpression _target;
        private readonly string _fieldName;

        public UbiValdazaFieldExpression(UbiValdazaResourceExpression target, string fieldName, UbiExpression fieldExpression)
        {
            _target = target;
            _fieldName = ValdazaElement.MakeString(fieldName);
            // Only the domain of the compile-time declaration is kept. The declaration is resolved
            // again on every access.
            this.Domain = fieldExpression.Domain;
        }

        public override string Format(bool exact)
        {
            return _target.Format(exact) + "." + _fieldName;
        }

        public override UbiDomain Domain { get; }

        /// <summary>
        /// Returns null when the target is not an ValdazaProg; reads then give null and writes are
        /// ignored.
        /// </summary>
        private UbiExpression _getExpression(SbfContext context, object thisObj)
        {
            object targetValue = _target.GetValue(context, thisObj);
            if (!(targetValue is ValdazaProg))
            {
                return null;
            }
            ValdazaProg prog = (ValdazaProg)targetValue;
            // This requires the expression context to be a ProgEvalContext. Unlike the method
            // call, this path compiles on every access, without first checking whether compilation
            // is needed.
            prog.Compile(((ProgEvalContext)context.ExpressionContext).CompileContext, true);
            return prog.Script.ResolveName(_fieldName);
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            UbiExpression expr = _getExpression(context, thisObj);
            return expr?.GetValue(context, thisObj);
        }

        protected internal override void SetValue(SbfContext context, object thisObj, object val, bool isInitialAssign)
        {
            UbiExpression expr = _getExpression(context, thisObj);
            expr?.SetValue(context, thisObj, val, isInitialAssign);
        }

        protected internal override void SetValue(SbfContext context, object thisObj, object val)
        {
            // The short overload treats the write as a non-initial assignment (false).
            // ScriptExpression's short overload passes true instead.
            SetValue(context, thisObj, val, false);
        }

        public override bool IsAssignable
        {
            get { return true; }
        }

        public override bool PropagateOperation(Valdera.Kernel.Expressions.UbiOperation operation, Valdera.Kernel.Expressions.UbiOperationParameter parameter)
        {
            bool result = true;
            // The base propagation runs first. If it returns false, the operation is never applied
            // to the target, because the && short-circuits.
            result = result && base.PropagateOperation(operation, parameter);
            result = result && operation.ApplyTo((UbiOperationTarget)_target, parameter);
            return result;
        }

        public override void AddEditConstraints(UbiEvaluationContext evalContext, object thisObj, string bindingName, UbiValidateConstraints constraints)
        {
            // A temporary SbfContext is built from the evaluation context and disposed when the
            // using block ends, including after the early return.
            using (SbfContext context = SbfContext.FromExpressionContext(evalContext))
            {
                UbiExpression expr = _getExpression(context, thisObj);
                if (expr == null)
                {
                    return;
                }
                expr.AddEditConstraints(evalContext, thisObj, bindingName, constraints);
            }
        }
    }
}

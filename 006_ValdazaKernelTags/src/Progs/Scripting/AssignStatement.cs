/*
 * Models one assignment statement in a compiled script. The constructor stores the raw target and
 * value, and SetInitialAssign may mark the statement as an initializing assignment.
 * CompileSubExpressions turns both operands into expressions and checks that the target can be
 * assigned. At run time GetValuei writes the value into the target and returns the void marker, so
 * an enclosing Block moves on to its next instruction.
 */
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Tools.Error;

using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Tags.Progs.Scripting
{
    public sealed class AssignStatement : Statement
    {
        private object _target;
        private object _value;
        /// <summary>
        /// Set only by SetInitialAssign. It must be set before CompileSubExpressions runs, because
        /// that method reads it to accept a target that is not normally assignable.
        /// </summary>
        private bool _isInitialAssign;

        public AssignStatement(object source, Block parent, object target, object value) :
            base(source, parent)
        {
            _target = target;
            _value = value;
            _isInitialAssign = false;
        }

        public void SetInitialAssign()
        {
            _isInitialAssign = true;
        }


        #region ScriptExpression Override Implementation
        
        public override void CompileSubExpressions(ProgCompileContext compileContext)
        {
            _target = ValdazaElement.Compile("AssignStatement@target", _target, compileContext);
            _value = ValdazaElement.Compile("AssignStatement@value", _value, compileContext);

            UbiExpression targetExp = ValdazaElement.GetExpression(_target);
            UbiExpression valueExp = ValdazaElement.GetExpression(_value);

            // Fails when the target did not compile to an expression, or when it is not assignable
            // and this is not an initial assignment. The message appends the target's source text.
            if (targetExp == null || !(targetExp.IsAssignable || _isInitialAssign))
            {
                throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_INVALID_ASSIGN_TARGET + ValdazaElement.GetInitialValue(_target), _filePosition);
            }

            // For an initial assignment to a Property, the property's AutoType takes the value's
            // domain.
            if (_isInitialAssign && targetExp is Property)
            {
                ((Property)targetExp).AutoType = valueExp.Domain;
            }

            // MakeAssignable may return a different expression for the value. When it does, that
            // expression replaces the stored value; otherwise the stored compiled object stays.
            UbiExpression newValueExp = compileContext.ExpressionCompiler.MakeAssignable(targetExp, valueExp);

            if (valueExp != newValueExp)
            {
                _value = newValueExp;
            }
        }

        #endregion

        #region ScriptStatement Implementation

        protected override object GetValuei(SbfContext context, object thisObj)
        {
            // The value is evaluated first, then written into the target. The initial-assign flag
            // is passed through to SetValue.
            object val = ValdazaElement.GetValue(_value, (ProgEvalContext)context.ExpressionContext);
            ValdazaElement.GetExpression(_target).SetValue(context, thisObj, val, _isInitialAssign);
            return UbiStatement.VoidValue;
        }
        #endregion

        #region ScriptExpression Override Implementation

        public override string Debugstring(int indent)
        {
            var str = new System.Text.StringBuilder(200);
            str.Append(ScriptExpression.MkIndent(indent));
            str.Append("Assign: target=(");
            str.Append(ValdazaElement.GetInitialValue(_target));
            str.Append(") ");
            str.Append("value=(");
            str.Append(ValdazaElement.GetInitialValue(_value));
            str.Append(")\n");
            return str.ToString();
        }

        public override string Format(bool exact)
        {
            return ValdazaElement.GetInitialValue(_target) + " := " + ValdazaElement.GetInitialValue(_value);
        }

        public override UbiDomain ThisDomain => null;

        #endregion

        #region UbiOperation (experimental)
        /// <summary>
        /// The checks short-circuit in this order: base, then target, then value. Processing stops
        /// at the first one that returns false.
        /// </summary>
        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            return (true)
            && base.PropagateOperation(operation, parameter)
            && operation.ApplyTo(ValdazaElement.GetExpression(_target), parameter)
            && operation.ApplyTo(ValdazaElement.GetExpression(_value), parameter);
        }
        #endregion
    }
}

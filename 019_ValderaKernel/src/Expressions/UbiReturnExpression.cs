using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// "return value" in a script: ends the block it stands in, whose value becomes the value
    /// given (a plain "return" gives none).
    /// </summary>
    public class UbiReturnExpression : UbiExpression
    {
        private readonly UbiExpression _value;

        public UbiReturnExpression(UbiExpression value)
        {
            _value = value;
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            return _value == null ? UbiStatement.VoidValue : _value.GetValue(context, thisObj);
        }

        public override UbiDomain Domain
        {
            get { return _value == null ? null : _value.Domain; }
        }

        public override bool CheckAbruptCompletion()
        {
            return true;
        }

        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            return _value == null || operation.ApplyTo(_value, parameter);
        }

        public override string Format(bool exact)
        {
            return _value == null ? "return" : "return " + _value.Format(exact);
        }
    }
}

/*
 * Evaluates a source expression and converts its value to a fixed domain, while text formatting
 * and operation propagation go straight through to the source.
 */
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The value of an expression converted to a domain.
    /// </summary>
    internal sealed class UbiConversionExpression : UbiExpression
    {
        private readonly UbiDomain _domain;
        private readonly UbiExpression _source;

        internal UbiConversionExpression(UbiDomain domain, UbiExpression source)
        {
            _domain = domain;
            _source = source;
        }

        public override UbiDomain Domain
        {
            get { return _domain; }
        }

        public override string Format(bool exact)
        {
            // The conversion adds nothing to the text, so the formatted text is the source's own.
            return _source.Format(exact);
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            // The source is evaluated first, then its value is handed to the domain's
            // ConvertValue.
            return _domain.ConvertValue(_source.GetValue(context, thisObj));
        }

        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            // Operations reach the source expression directly.
            return operation.ApplyTo(_source, parameter);
        }
    }
}

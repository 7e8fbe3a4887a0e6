using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A constant value, whatever the object.
    /// </summary>
    public class UbiConstantExpression : UbiExpression
    {
        private readonly object _value;

        public UbiConstantExpression(object value)
        {
            _value = value;
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            return _value;
        }
    }
}

using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// Reads a property of an object: of the object given by the target expression, or of the
    /// "this" object when there is no target.
    /// </summary>
    public class UbiPropertyExpression : UbiExpression
    {
        private readonly UbiProperty _property;
        private readonly UbiExpression _target;

        public UbiPropertyExpression(UbiProperty property, UbiExpression target)
        {
            _property = property;
            _target = target;
        }

        public UbiProperty Property
        {
            get { return _property; }
        }

        /// <summary>
        /// Null when the object whose property is read is null.
        /// </summary>
        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            object obj = _target == null ? thisObj : _target.GetValue(context, thisObj);
            if (obj == null)
            {
                return null;
            }
            return ((UbiBaseObject)obj).GetPropertyValue(_property);
        }
    }
}

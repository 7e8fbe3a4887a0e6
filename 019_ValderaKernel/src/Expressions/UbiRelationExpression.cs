using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The expression of a relation property, "Class.Index(args)": its value is the object, or the
    /// collection, that its index lookup (the sub-expression) finds from the "this" object.
    /// </summary>
    public class UbiRelationExpression : UbiExpression
    {
        private readonly UbiIndexExpression _lookup;

        public UbiRelationExpression(UbiIndexExpression lookup)
        {
            _lookup = lookup;
        }

        public override UbiExpression SubExpression
        {
            get { return _lookup; }
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            return _lookup.GetValue(context, thisObj);
        }
    }
}

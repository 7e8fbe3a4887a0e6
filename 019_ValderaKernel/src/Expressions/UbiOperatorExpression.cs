using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A logical operator ("and", "or", "not") or a comparison ("=", "&lt;&gt;", "&lt;",
    /// "&lt;=", "&gt;", "&gt;=") between two expressions; "not" has no right operand.
    /// </summary>
    public class UbiOperatorExpression : UbiExpression
    {
        private readonly string _operator;
        private readonly UbiExpression _left;
        private readonly UbiExpression _right;

        public UbiOperatorExpression(string op, UbiExpression left, UbiExpression right)
        {
            _operator = op;
            _left = left;
            _right = right;
        }

        /// <summary>
        /// Returns a bool. Two nulls are equal; an ordering comparison with a null is false.
        /// </summary>
        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            switch (_operator)
            {
                case "and":
                    return IsTrue(_left.GetValue(context, thisObj)) && IsTrue(_right.GetValue(context, thisObj));
                case "or":
                    return IsTrue(_left.GetValue(context, thisObj)) || IsTrue(_right.GetValue(context, thisObj));
                case "not":
                    return !IsTrue(_left.GetValue(context, thisObj));
            }
            object val1 = _left.GetValue(context, thisObj);
            object val2 = _right.GetValue(context, thisObj);
            int cmp = CompareValues(val1, val2);
            switch (_operator)
            {
                case "=":
                    return cmp == 0;
                case "<>":
                    return cmp != 0;
            }
            if (val1 == null || val2 == null)
            {
                return false;
            }
            switch (_operator)
            {
                case "<":
                    return cmp < 0;
                case "<=":
                    return cmp <= 0;
                case ">":
                    return cmp > 0;
                default:
                    return cmp >= 0;
            }
        }

        internal static bool IsTrue(object val)
        {
            return val is bool && (bool)val;
        }
    }
}

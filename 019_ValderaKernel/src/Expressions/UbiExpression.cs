using System;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A node of an expression evaluated on an object (the "this" object): a property read, a
    /// constant, an index lookup or an operator.
    /// </summary>
    public abstract class UbiExpression
    {
        /// <summary>
        /// The value of the expression for the given object.
        /// </summary>
        protected internal abstract object GetValue(SbfContext context, object thisObj);

        /// <summary>
        /// The expression this one is made of, if any (the index lookup of a relation).
        /// </summary>
        public virtual UbiExpression SubExpression
        {
            get { return null; }
        }

        /// <summary>
        /// Orders two values: null first, numbers by value whatever their type, then by the
        /// values' own ordering, else by their text.
        /// </summary>
        internal static int CompareValues(object val1, object val2)
        {
            if (val1 == null || val2 == null)
            {
                return (val1 == null ? 0 : 1) - (val2 == null ? 0 : 1);
            }
            if (IsNumber(val1) && IsNumber(val2))
            {
                if (val1 is double || val1 is float || val2 is double || val2 is float)
                {
                    return Convert.ToDouble(val1).CompareTo(Convert.ToDouble(val2));
                }
                return Convert.ToDecimal(val1).CompareTo(Convert.ToDecimal(val2));
            }
            if (val1 is IComparable && val1.GetType() == val2.GetType())
            {
                return ((IComparable)val1).CompareTo(val2);
            }
            return String.CompareOrdinal(val1.ToString(), val2.ToString());
        }

        private static bool IsNumber(object val)
        {
            return val is int || val is long || val is short || val is byte || val is decimal
                || val is double || val is float || val is uint || val is ulong || val is ushort || val is sbyte;
        }
    }
}

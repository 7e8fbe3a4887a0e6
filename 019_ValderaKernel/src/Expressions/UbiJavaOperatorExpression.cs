/*
 * Evaluates Java-like operators on boxed values and also gives each node's result domain and text
 * form. Unary operators leave _right null, and only "?:" uses _else. GetValue evaluates the left
 * operand first. The conditional and logical operators evaluate the rest lazily, and all others
 * evaluate both sides. Comparisons and equality go through CompareValues. "+" with a text operand
 * joins texts, and the remaining operators go to Arithmetic, which promotes through long or
 * double.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// An operator of the expression language, as in Java: "!" and unary "-"; "*", "/", "%",
    /// "+" (which joins texts), "-"; the comparisons "&lt;", "&lt;=", "&gt;", "&gt;=", "==",
    /// "!="; "&amp;&amp;" and "||", which evaluate their right operand only when needed; and
    /// "?:" (the third operand is the "else" branch).
    /// </summary>
    internal sealed class UbiJavaOperatorExpression : UbiExpression
    {
        private readonly string _operator;
        private readonly UbiExpression _left;
        private readonly UbiExpression _right;
        /// <summary>
        /// Set only for "?", where it holds the branch taken when the condition is false.
        /// </summary>
        private readonly UbiExpression _else;

        internal UbiJavaOperatorExpression(string op, UbiExpression left, UbiExpression right, UbiExpression elseExpression)
        {
            _operator = op;
            _left = left;
            _right = right;
            _else = elseExpression;
        }

        public override UbiDomain Domain
        {
            get
            {
                switch (_operator)
                {
                    case "?":
                        // The domain of "?" is taken from the true branch alone, and the else
                        // branch is not consulted.
                        return _right.Domain;
                    case "+":
                    case "-":
                    case "*":
                    case "/":
                    case "%":
                        return NumericOrTextDomain();
                    default:
                        // Comparisons, "&&", "||" and "!" all give booleans.
                        return UbiBoolean.DefaultDomain;
                }
            }
        }

        /// <summary>
        /// Text for a "+" with a text operand; integers when both operands are; else doubles.
        /// </summary>
        private UbiDomain NumericOrTextDomain()
        {
            Type left = _left.Domain == null ? typeof(object) : _left.Domain.Type;
            if (_right == null)
            {
                // Unary "-" keeps its operand's domain.
                return _left.Domain;
            }
            Type right = _right.Domain == null ? typeof(object) : _right.Domain.Type;
            if (_operator == "+" && (left == typeof(string) || right == typeof(string)))
            {
                return UbiString.DefaultDomain;
            }
            // Only int with int gives the integer domain. A pair such as int and long gives the
            // double domain, even though Arithmetic returns a long at run time.
            return left == typeof(int) && right == typeof(int) ? UbiInteger.Int32Domain : UbiDouble.DefaultDomain;
        }

        public override string Format(bool exact)
        {
            if (_operator == "?")
            {
                return "(" + _left.Format(exact) + " ? " + _right.Format(exact) + " : " + _else.Format(exact) + ")";
            }
            if (_right == null)
            {
                // Unary forms print as a prefix, e.g. "-x" or "!ok".
                return _operator + _left.Format(exact);
            }
            // Binary forms are always parenthesised, so nested trees print without precedence
            // ambiguity, e.g. "((a + b) * c)".
            return "(" + _left.Format(exact) + " " + _operator + " " + _right.Format(exact) + ")";
        }

        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            return operation.ApplyTo(_left, parameter)
                && (_right == null || operation.ApplyTo(_right, parameter))
                && (_else == null || operation.ApplyTo(_else, parameter));
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            object left = _left.GetValue(context, thisObj);
            switch (_operator)
            {
                case "?":
                    // Only the chosen branch is evaluated.
                    return IsTrue(left) ? _right.GetValue(context, thisObj) : _else.GetValue(context, thisObj);
                case "&&":
                    // The right side is evaluated only when the left is true. The result is always
                    // a bool, never the operand itself.
                    return IsTrue(left) && IsTrue(_right.GetValue(context, thisObj));
                case "||":
                    return IsTrue(left) || IsTrue(_right.GetValue(context, thisObj));
                case "!":
                    return !IsTrue(left);
            }
            if (_right == null)
            {
                // Only unary "-" reaches here, computed as 0 - left: 5 gives int -5, 2.5 gives
                // -2.5 and null gives null.
                return Arithmetic("-", 0, left);
            }
            object right = _right.GetValue(context, thisObj);
            switch (_operator)
            {
                case "==":
                    return AreEqual(left, right);
                case "!=":
                    return !AreEqual(left, right);
                case "<":
                    // Ordering comparisons with a null on either side are false, never an error.
                    return left != null && right != null && CompareValues(left, right) < 0;
                case "<=":
                    return left != null && right != null && CompareValues(left, right) <= 0;
                case ">":
                    return left != null && right != null && CompareValues(left, right) > 0;
                case ">=":
                    return left != null && right != null && CompareValues(left, right) >= 0;
            }
            if (_operator == "+" && (left is string || right is string))
            {
                // Convert.ToString turns null into an empty string, so "a" + null gives "a" and
                // "a" + 1 gives "a1".
                return Convert.ToString(left, System.Globalization.CultureInfo.InvariantCulture) + Convert.ToString(right, System.Globalization.CultureInfo.InvariantCulture);
            }
            return Arithmetic(_operator, left, right);
        }

        /// <summary>
        /// True for the boolean true, or its text "true" whatever the case.
        /// </summary>
        private static bool IsTrue(object val)
        {
            // Anything else, including numbers and null, is false: "TRUE" is true, 1 is false.
            return val is bool ? (bool)val : val is string && string.Equals((string)val, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Two nulls are equal; numbers are equal by value whatever their types.
        /// </summary>
        private static bool AreEqual(object left, object right)
        {
            if (left == null || right == null)
            {
                // One null gives false, and two nulls give true.
                return left == right;
            }
            return CompareValues(left, right) == 0;
        }

        /// <summary>
        /// Integer arithmetic when both operands are integers (int when both are int), else
        /// double; null when an operand is null.
        /// </summary>
        private static object Arithmetic(string op, object left, object right)
        {
            if (left == null || right == null)
            {
                return null;
            }
            if (IsIntegral(left) && IsIntegral(right))
            {
                long a = Convert.ToInt64(left);
                long b = Convert.ToInt64(right);
                // The arithmetic is done in long. Integer division truncates, so 7 / 2 gives 3,
                // and a zero divisor throws DivideByZeroException. Any operator not matched
                // earlier in the chain is treated as "%".
                long r = op == "+" ? a + b : op == "-" ? a - b : op == "*" ? a * b : op == "/" ? a / b : a % b;
                // The result is narrowed back to int unless an operand is long: short 3 * byte 4
                // gives int 12.
                return left is long || right is long ? (object)r : (object)(int)r;
            }
            double x = Convert.ToDouble(left, System.Globalization.CultureInfo.InvariantCulture);
            double y = Convert.ToDouble(right, System.Globalization.CultureInfo.InvariantCulture);
            // Mixed or fractional operands use double: 7 / 2.0 gives 3.5, and division by zero
            // gives infinity rather than an error.
            return op == "+" ? x + y : op == "-" ? x - y : op == "*" ? x * y : op == "/" ? x / y : x % y;
        }

        private static bool IsIntegral(object val)
        {
            // Only these four count as integral, so other numeric types such as decimal or uint
            // take the double path.
            return val is int || val is long || val is short || val is byte;
        }
    }
}

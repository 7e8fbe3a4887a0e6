using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A node of an expression evaluated on an object (the "this" object): a property read, a
    /// constant, an index lookup, an operator, a call... An expression compiled from a text keeps
    /// it as its ExpressionFormula; it can be compiled again from it in another context.
    /// </summary>
    public abstract class UbiExpression : UbiOperationTarget
    {
        private string _formula;

        /// <summary>
        /// The value of the expression for the given object.
        /// </summary>
        protected internal abstract object GetValue(SbfContext context, object thisObj);

        /// <summary>
        /// Assigns the value through the expression; an expression that is not assignable
        /// refuses it.
        /// </summary>
        protected internal virtual void SetValue(SbfContext context, object thisObj, object val)
        {
            throw new UbiException("The expression " + Format(false) + " cannot be assigned");
        }

        /// <summary>
        /// Assigns the value; isInitialAssign tells a first assignment (of a new object) from a
        /// change. By default both are the same assignment.
        /// </summary>
        protected internal virtual void SetValue(SbfContext context, object thisObj, object val, bool isInitialAssign)
        {
            SetValue(context, thisObj, val);
        }

        public virtual bool IsAssignable
        {
            get { return false; }
        }

        /// <summary>
        /// The domain of the values; null when unknown.
        /// </summary>
        public virtual UbiDomain Domain
        {
            get { return null; }
        }

        /// <summary>
        /// The domain of the "this" object the expression is evaluated on; null when any.
        /// </summary>
        public virtual UbiDomain ThisDomain
        {
            get { return null; }
        }

        /// <summary>
        /// The domain the expression names when it is the name of a type; null otherwise.
        /// </summary>
        public virtual UbiDomain TypeConstant
        {
            get { return null; }
        }

        /// <summary>
        /// The expression as text; exact asks for a text that compiles back to it.
        /// </summary>
        public virtual string Format(bool exact)
        {
            return _formula ?? GetType().Name;
        }

        /// <summary>
        /// The text the expression was compiled from, or its formatted text.
        /// </summary>
        public string ExpressionFormula
        {
            get { return _formula ?? Format(true); }
            set { _formula = value; }
        }

        /// <summary>
        /// True when the expression was given its text.
        /// </summary>
        internal bool HasFormula
        {
            get { return _formula != null; }
        }

        /// <summary>
        /// The expression compiled again from its text in the context; the expression itself
        /// when it has no text.
        /// </summary>
        public virtual UbiExpression Recompile(UbiCompilationContext compileContext)
        {
            return _formula == null ? this : compileContext.Compile(_formula);
        }

        /// <summary>
        /// Applies the operation to the expressions this one is made of; false stops the
        /// propagation. An expression made of no other has nothing to propagate to.
        /// </summary>
        public virtual bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            return true;
        }

        /// <summary>
        /// Adds the validation rules of the value the expression gives, as the field named
        /// bindingName edits it; a plain expression has none.
        /// </summary>
        public virtual void AddEditConstraints(UbiEvaluationContext evalContext, object thisObj, string bindingName, UbiValidateConstraints constraints)
        {
        }

        /// <summary>
        /// The value of a constant expression; null for any other.
        /// </summary>
        public virtual object ConstantValue
        {
            get { return null; }
        }

        /// <summary>
        /// The expressions' texts between open and close, separated by sep.
        /// </summary>
        public static string FormatArray(UbiExpression[] expressions, bool exact, string open, string sep, string close)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder(open);
            for (int i = 0; i < expressions.Length; i++)
            {
                if (i > 0)
                {
                    text.Append(sep);
                }
                text.Append(expressions[i] == null ? "null" : expressions[i].Format(exact));
            }
            return text.Append(close).ToString();
        }

        /// <summary>
        /// Applies the operation to each expression; false as soon as one stops the propagation.
        /// </summary>
        public static bool ArrayPropagate(UbiExpression[] expressions, UbiOperation operation, UbiOperationParameter parameter)
        {
            foreach (UbiExpression expression in expressions)
            {
                if (expression != null && !operation.ApplyTo(expression, parameter))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The expression as a statement of a script: by default, itself.
        /// </summary>
        public virtual UbiExpression MakeStatement()
        {
            return this;
        }

        /// <summary>
        /// True when the statement ends its block abruptly (a return): nothing may follow it.
        /// </summary>
        public virtual bool CheckAbruptCompletion()
        {
            return false;
        }

        /// <summary>
        /// The expression this one stands in (the script of a method, the method of a block).
        /// </summary>
        public virtual UbiExpression ParentContext
        {
            get { return null; }
        }

        public override string ToString()
        {
            return Format(false);
        }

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

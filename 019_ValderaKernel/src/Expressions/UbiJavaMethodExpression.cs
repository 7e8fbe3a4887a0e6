/*
 * Represents a method call in an expression tree and evaluates it. Its target is either an
 * expression whose value is the receiver, or a type expression for a static call. Evaluation runs
 * in order: the target, then the arguments from left to right, then the candidate methods. The
 * candidates come from the constructor, or are looked up on the receiver at run time. Operations
 * reach the target through the base class and then each argument.
 */
using System;
using System.Reflection;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A call of a method on the object its target gives ("target.name(args)"), or of a static
    /// method of the type its target names. The methods are found when compiled if the target's
    /// type is known, else on the object when evaluated.
    /// </summary>
    internal sealed class UbiJavaMethodExpression : UbiCompositionExpression
    {
        /// <summary>
        /// The method name is used in Format and, when no candidates were given, for the run-time
        /// lookup.
        /// </summary>
        private readonly string _name;
        private readonly UbiExpression[] _args;
        /// <summary>
        /// May be null, in which case methods are looked up by the receiver's run-time type on each
        /// evaluation.
        /// </summary>
        private readonly MethodInfo[] _methods;

        internal UbiJavaMethodExpression(UbiExpression target, string name, UbiExpression[] args, MethodInfo[] methods)
            : base(target)
        {
            _name = name;
            _args = args;
            _methods = methods;
        }

        public override UbiDomain Domain
        {
            get
            {
                // The result type is known only with exactly one candidate; with several
                // overloads, or none found yet, the domain is object.
                Type type = _methods != null && _methods.Length == 1 ? _methods[0].ReturnType : typeof(object);
                return UbiDomain.ForType(type);
            }
        }

        public override string Format(bool exact)
        {
            string[] args = new string[_args.Length];
            for (int i = 0; i < _args.Length; i++)
            {
                args[i] = _args[i].Format(exact);
            }
            string call = _name + "(" + string.Join(", ", args) + ")";
            // A call on "this" is shown bare, e.g. "f(x)" rather than "this.f(x)".
            return Expression1 is UbiThisExpression ? call : Expression1.Format(exact) + "." + call;
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            // A target with a TypeConstant names a type, so the call is static: the target is not
            // evaluated and there is no receiver.
            bool isStatic = Expression1.TypeConstant != null;
            object obj = isStatic ? null : Expression1.GetValue(context, thisObj);
            // A null receiver yields null without evaluating the arguments or calling anything.
            if (obj == null && !isStatic)
            {
                return null;
            }
            object[] values = new object[_args.Length];
            for (int i = 0; i < _args.Length; i++)
            {
                values[i] = _args[i].GetValue(context, thisObj);
            }
            // This selects by name and argument count, the same way on every call.
            MethodInfo[] methods = _methods ?? UbiJavaMembers.FindMethods(obj.GetType(), _name, _args.Length, false);
            return UbiJavaMembers.Invoke(methods, obj, values);
        }

        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            // Because of the && below, once the target or an argument returns false, the remaining
            // arguments are not visited.
            bool result = base.PropagateOperation(operation, parameter);
            foreach (UbiExpression arg in _args)
            {
                result = result && operation.ApplyTo(arg, parameter);
            }
            return result;
        }
    }
}

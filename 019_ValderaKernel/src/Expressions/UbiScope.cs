using System.Collections.Generic;
using System.Threading;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The local variables of a compilation, by name. Key tells the scope from others, so that
    /// what is compiled in it can be kept apart. A context starts in its root scope (key 0),
    /// which declares none: local variables are declared by the scripts of the tag library, in
    /// the scopes they push (a method, a block, a page's parameters). A name is looked up in the
    /// scope, then in the scopes around it.
    /// </summary>
    public class UbiScope
    {
        private static int _lastKey;

        private readonly int _key;
        private readonly UbiScope _parent;
        private readonly Dictionary<string, UbiVariableExpression> _variables = new Dictionary<string, UbiVariableExpression>();

        public UbiScope()
        {
        }

        internal UbiScope(UbiScope parent)
        {
            _key = Interlocked.Increment(ref _lastKey);
            _parent = parent;
        }

        public int Key
        {
            get { return _key; }
        }

        /// <summary>
        /// The scope around this one; null for the root scope.
        /// </summary>
        public UbiScope Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// The domain the statements of the method compiled in this scope return.
        /// </summary>
        public UbiDomain ReturnDomain { get; set; }

        /// <summary>
        /// The expression of the local variable of that name, or null.
        /// </summary>
        public UbiExpression LookupLocalVariable(string name)
        {
            for (UbiScope scope = this; scope != null; scope = scope._parent)
            {
                UbiVariableExpression variable;
                if (scope._variables.TryGetValue(name, out variable))
                {
                    return variable;
                }
            }
            return null;
        }

        /// <summary>
        /// Declares a local variable of the domain in this scope; its value lives in the stack
        /// frame open when it is evaluated.
        /// </summary>
        public UbiVariableExpression AddLocalVariable(string name, UbiDomain domain)
        {
            UbiVariableExpression variable = new UbiVariableExpression(name, domain);
            _variables[name] = variable;
            return variable;
        }
    }
}

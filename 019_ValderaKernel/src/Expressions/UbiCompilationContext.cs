namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// Where expressions are compiled: it compiles a text and tells what a name designates. Its
    /// scope holds the local variables visible to the expressions; a script pushes a scope for
    /// what it declares and pops it when done.
    /// </summary>
    public abstract class UbiCompilationContext
    {
        private UbiScope _scope = new UbiScope();

        /// <summary>
        /// The scope of the local variables.
        /// </summary>
        public UbiScope Scope
        {
            get { return _scope; }
        }

        /// <summary>
        /// Opens a scope inside the current one; newFrame when its variables live in a stack
        /// frame of their own (a method's), which the evaluation opens when it calls the method:
        /// a variable's value is kept in the frame open when it is set.
        /// </summary>
        public void PushScope(bool newFrame)
        {
            _scope = new UbiScope(_scope);
        }

        /// <summary>
        /// Closes the scope opened last.
        /// </summary>
        public void PopScope()
        {
            if (_scope.Parent != null)
            {
                _scope = _scope.Parent;
            }
        }

        /// <summary>
        /// The expression the text compiles to in this context.
        /// </summary>
        public abstract UbiExpression Compile(string expression);

        /// <summary>
        /// What the name designates in this context (an expression, a resolver...), or null.
        /// </summary>
        public abstract object ResolveName(string name);
    }
}

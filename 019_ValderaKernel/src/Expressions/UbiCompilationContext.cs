namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// Where expressions are compiled: it compiles a text and tells what a name designates. Its
    /// scope holds the local variables visible to the expressions.
    /// </summary>
    public abstract class UbiCompilationContext
    {
        private readonly UbiScope _scope = new UbiScope();

        /// <summary>
        /// The scope of the local variables.
        /// </summary>
        public UbiScope Scope
        {
            get { return _scope; }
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

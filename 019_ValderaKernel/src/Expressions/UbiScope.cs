namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The local variables of a compilation, by name. Key tells the scope from others, so that
    /// what is compiled in it can be kept apart. A context starts in its root scope (key 0),
    /// which declares none: local variables are declared by the scripts of the tag library.
    /// </summary>
    public class UbiScope
    {
        public int Key
        {
            get { return 0; }
        }

        /// <summary>
        /// The expression of the local variable of that name, or null.
        /// </summary>
        public UbiExpression LookupLocalVariable(string name)
        {
            return null;
        }
    }
}

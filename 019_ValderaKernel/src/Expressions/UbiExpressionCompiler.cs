using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A compiler of expression texts, which also knows the domains by their names.
    /// </summary>
    public abstract class UbiExpressionCompiler
    {
        /// <summary>
        /// The domain of that name ("string", "integer", a class...).
        /// </summary>
        public abstract UbiDomain CompileDomain(string name);
    }
}

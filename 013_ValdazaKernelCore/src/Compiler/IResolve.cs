using Valdera.Kernel.Expressions;

namespace Valdaza.Kernel.Core.Compiler
{
    /// <summary>
    /// An object that resolves the names used inside it (a prog's script): the expressions of
    /// its fields, which its properties initialise for an evaluation.
    /// </summary>
    public interface IResolve
    {
        /// <summary>
        /// The key of the object, part of the key of what is compiled inside it.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// The expression of the name inside the object, or null.
        /// </summary>
        UbiExpression ResolveName(string name);

        /// <summary>
        /// Gives the object's properties their initial values for the evaluation.
        /// </summary>
        void SubInitProperties(ProgEvalContext evalContext);
    }
}

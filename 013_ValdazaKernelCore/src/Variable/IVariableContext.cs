using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Core.Variable
{
    /// <summary>
    /// Owner of a set of variables (a script): gives the key prefix of its variables and
    /// initializes them on first access.
    /// </summary>
    public interface IVariableContext
    {
        /// <summary>Prefix of the keys of the variables of this context.</summary>
        string VarContextKey { get; }

        /// <summary>Assigns the initial values of the variables of the given scope.</summary>
        void InitVar(ProgEvalContext evalContext, ValdazaVariableScopeEnum? scope);
    }
}

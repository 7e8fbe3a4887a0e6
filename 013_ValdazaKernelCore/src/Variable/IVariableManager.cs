using Valdaza.Kernel.Core.Compiler;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.Variable
{
    /// <summary>
    /// Store of the variable values of one scope.
    /// </summary>
    public interface IVariableManager
    {
        /// <summary>Reads a variable (initializing its context first).</summary>
        object GetVar(ProgEvalContext evalContext, IVariableContext varContext, string key, UbiDomain type);

        /// <summary>Writes a variable (initializing its context first).</summary>
        void SetVar(ProgEvalContext evalContext, IVariableContext varContext, string key, object val, bool isInitialAssign, UbiDomain type);

        /// <summary>Forgets that a context (or every context when null) was initialized.</summary>
        void ResetInitializer(IVariableContext varContext);

        /// <summary>Drops every value and every initialization flag.</summary>
        void Reset();

        /// <summary>Publishes the values to the current thread (thread scope only).</summary>
        void UpdateThread();
    }
}

using Valdaza.Kernel.Core.Operation;
using Valdera.Kernel.Expressions;

namespace Valdaza.Kernel.Core.Compiler
{
    /// <summary>
    /// Compiler helper registered on the server by a tag package ("prog", "dico"...): it resolves
    /// names and calls the base compiler does not know, and allocates its compile operations.
    /// Each method returns null when the name is not its own.
    /// </summary>
    public interface ICompileContextExtender
    {
        /// <summary>Called when a compile context is created.</summary>
        void Init(ProgCompileContext pCtx);

        /// <summary>Resolves a global name.</summary>
        UbiExpression ResolveName(ProgCompileContext pCtx, string name);

        /// <summary>Compiles a call of a global method.</summary>
        UbiExpression MakeGlobalMethodCall(UbiCompilationContext compileContext, string methodName, UbiExpression[] args);

        /// <summary>Compiles a method call on a target.</summary>
        UbiExpression MakeMethodCall(UbiCompilationContext compileContext, UbiExpression target, string name, UbiExpression[] args);

        /// <summary>Compiles a property read on a target.</summary>
        UbiExpression MakePropertyGet(UbiCompilationContext compileContext, UbiExpression target, string name);

        /// <summary>Allocates a named compile operation.</summary>
        ValdazaBaseOperation AllocOperation(ProgCompileContext pCtx, string operationName, object parameter);
    }
}

/*
 * Form element bound to an expression, exposing its binding, a read-only check and a prompt.
 */
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Core.Binding;

public interface ValdazaBindingObject
{
    bool GetReadOnly(ProgEvalContext evalCtx);

    object BindingObject{get;}

    string GetPrompt(ProgEvalContext evalCtx);
}

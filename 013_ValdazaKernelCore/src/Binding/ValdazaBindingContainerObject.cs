/*
 * Extends a bound form element with container settings: default action, name or id, validation
 * mode and a field flag.
 */
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Core.Binding;

public interface ValdazaBindingContainerObject : ValdazaBindingObject
{
    string GetDefaultAction(ProgEvalContext evalCtx);

    string GetNameOrId(ProgEvalContext evalCtx);

    ValdazaValidateModeEnum? GetValidateMode();

    bool GetNoValdazaField();
}

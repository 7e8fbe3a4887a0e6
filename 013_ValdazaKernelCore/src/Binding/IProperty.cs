/*
 * Contract for a property that can be read and assigned through an SbfContext; ResetForm uses it
 * to clear posted fields.
 */
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.Binding;

public interface IProperty
{
    void SetValue(SbfContext context, object thisObj, object val, bool isInitialAssign);

    object GetValue(SbfContext context);
}

using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// An object whose properties a form edits: it tells which may be edited, gives the
    /// validation rules of the property an expression binds, and checks its values.
    /// </summary>
    public interface UbiPropertyContainer
    {
        bool IsPropertyEditable(string propertyName);

        /// <summary>
        /// Adds to the constraints the rules of the property the expression gives, as the field
        /// named bindingName shows it.
        /// </summary>
        void AddPropertyConstraints(UbiEvaluationContext evalContext, UbiExpression expression, string bindingName, UbiValidateConstraints validateConstraints);

        /// <summary>
        /// Checks the values; adds what is wrong to the errors.
        /// </summary>
        void Validate(UbiEvaluationContext evalContext, UbiErrorContainer formErrors);
    }
}

using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The name of a type: its value is the type; TypeConstant gives its domain, and the members
    /// of an expression on it are static.
    /// </summary>
    internal sealed class UbiJavaTypeExpression : UbiExpression
    {
        private readonly UbiDomain _domain;

        internal UbiJavaTypeExpression(UbiDomain domain)
        {
            _domain = domain;
        }

        public override UbiDomain TypeConstant
        {
            get { return _domain; }
        }

        public override string Format(bool exact)
        {
            return _domain.Type.Name;
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            return _domain.Type;
        }
    }
}

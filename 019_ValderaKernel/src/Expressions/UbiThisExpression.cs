/*
 * Yields the object the evaluation runs on, typed by the domain given at construction, which
 * serves both as its value domain and as ThisDomain.
 */
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The "this" object, of the given domain.
    /// </summary>
    public class UbiThisExpression : UbiExpression
    {
        private readonly UbiDomain _domain;

        public UbiThisExpression(UbiDomain domain)
        {
            _domain = domain;
        }

        public override UbiDomain Domain
        {
            get { return _domain; }
        }

        public override UbiDomain ThisDomain
        {
            get { return _domain; }
        }

        public override string Format(bool exact)
        {
            return "this";
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            // Depends only on the thisObj passed in, so the context is not consulted.
            return thisObj;
        }
    }
}

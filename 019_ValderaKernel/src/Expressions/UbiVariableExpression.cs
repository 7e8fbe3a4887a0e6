using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A local variable declared in a scope. Its value is kept in the stack frames of the
    /// evaluation context: a first assignment sets it in the frame open at the top, a later one
    /// where it was set; it reads as null until it is set.
    /// </summary>
    public class UbiVariableExpression : UbiExpression
    {
        private readonly string _name;
        private readonly UbiDomain _domain;

        public UbiVariableExpression(string name, UbiDomain domain)
        {
            _name = name;
            _domain = domain;
        }

        public string Name
        {
            get { return _name; }
        }

        public override UbiDomain Domain
        {
            get { return _domain; }
        }

        public override bool IsAssignable
        {
            get { return true; }
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            return context.ExpressionContext.GetLocalValue(this);
        }

        protected internal override void SetValue(SbfContext context, object thisObj, object val)
        {
            context.ExpressionContext.SetLocalValue(this, val, false);
        }

        protected internal override void SetValue(SbfContext context, object thisObj, object val, bool isInitialAssign)
        {
            context.ExpressionContext.SetLocalValue(this, val, isInitialAssign);
        }

        /// <summary>
        /// The declaration, indented, for a script's debug listing.
        /// </summary>
        public string DebugString(int indent)
        {
            return new string(' ', indent * 2) + "Variable " + _name + " : " + (_domain == null ? "?" : _domain.Name) + "\n";
        }

        public override string Format(bool exact)
        {
            return _name;
        }
    }
}

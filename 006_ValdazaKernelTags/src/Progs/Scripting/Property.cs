/*
 * Declares a script property whose value lives in a scoped variable store, keyed by the owning
 * script and a dotted, fully qualified name. The constructor fixes the type, full name and storage
 * scope, and puts any default value into the script's init block for that scope.
 * CompileSubExpressions then compiles that default. Reads and writes go through the session's
 * variable manager for the scope, and a read-only property accepts only the initial assignment.
 */
namespace Valdaza.Kernel.Tags.Progs.Scripting
{
    using System;
    using System.Text;
    using Valdaza.Kernel.Core.Binding;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Tools.Error;
    using Valdaza.Kernel.Core.Globalization;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.FileManager;
    using Valdaza.Kernel.Core.Variable;
    using Valdaza.Kernel.Tags.Progs.Helpers;


    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Reflection;

    /// <summary>
    /// Represents a property definition.
    /// </summary>
    public sealed class Property : ScriptExpression, IProperty
    {
        private readonly string _name;
        private readonly string _fqname;
        private UbiDomain _type;
        private readonly Script _script;
        private object _defValue;
        private readonly bool _isReadOnly;
        /// <summary>
        /// Stays -1 in all code shown here, so Debugstring's switch writes no header line.
        /// </summary>
        private readonly int _internalType = -1;

        /// <summary>
        /// Property constructor
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="parent">Parent</param>
        /// <param name="context">Compile context</param>
        /// <param name="name">Name</param>
        /// <param name="typeAtb">Type</param>
        /// <param name="defValue">Default value</param>
        /// <param name="scope">Session, Page, Global</param>
        /// <param name="isReadOnly">Is read only</param>
        public Property(object source, Script parent, ProgCompileContext context, string name, string typeAtb, object defValue, ValdazaVariableScopeEnum? scope, bool isReadOnly)
            : base(source, parent, parent.MemberIndex)
        {
            _script = Script;
            _name = name;

            // A property needs either a declared type or a non-null initial default. Otherwise
            // there is nothing to take a type from, and construction fails at once.
            if (typeAtb == null && ValdazaElement.GetInitialValue(defValue) == null)
            {
                throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_BAD_PROPERTY_DECLARATION, name), _filePosition);
            }

            // With no type attribute, _type stays null until AutoType supplies one. Until then,
            // Domain throws.
            _type = typeAtb == null ? null : context.ResolveType(typeAtb);
            _defValue = defValue;
            _isReadOnly = isReadOnly;

            StringBuilder buf = new StringBuilder(50);
            ScriptExpression p;

            // Walks up the ParentContext chain and prepends each name, so the outermost name ends
            // up first. For a property count whose only ancestor is a script Cart, buf becomes
            // ".Cart.count". That string is the key used by the variable manager.
            for (p = this; p != null; p = (ScriptExpression)p.ParentContext)
            {
                buf.Insert(0, "." + p.Name);
            }
            _fqname = buf.ToString();
            Scope = scope;

            // Cookie scope is replaced by Session when the server runs in design mode.
            if (Scope == ValdazaVariableScopeEnum.Cookie && ValdazaServer.IsDesignModeS)
            {
                Scope = ValdazaVariableScopeEnum.Session;
            }

            // An undeclared scope inherits the script's scope. If that is also null, GetInitBlock
            // below throws. So after construction Scope is never null, which is why later casts to
            // the non-nullable enum are sound.
            if (Scope == null)
            {
                Scope = _script.Scope;
            }


            // Script.InitVar evaluates this block for a scope, which is where the default
            // assignment is built to run.
            Block initBlock = _script.GetInitBlock(Scope);

            // The assignment is created with the init block as its parent and is not stored here.
            // Marking it as initial lets it pass the read-only check in SetValuei.
            if (ValdazaElement.GetInitialValue(_defValue) != null)
            {
                AssignStatement initAssignExpression = new AssignStatement(this, initBlock, this, _defValue);
                initAssignExpression.SetInitialAssign();
            }
        }

        /// <summary>
        /// Gets the scope.
        /// </summary>
        /// <value>The scope.</value>
        public ValdazaVariableScopeEnum? Scope { get; } = ValdazaVariableScopeEnum.Session;

        /// <summary>
        /// Sub expressions compilation
        /// </summary>
        /// <param name="compileContext">The compile context.</param>
        public override void CompileSubExpressions(ProgCompileContext compileContext)
        {
            if (_defValue != null)
            {
                // The raw default is replaced by its compiled form, and later reads such as
                // DefaultExpression use this result.
                _defValue = ValdazaElement.Compile("Property@defaultValue", _defValue, compileContext);
            }
        }

        /// <summary>
        /// Determines whether this instance is assignable.
        /// </summary>
        /// <value><c>true</c> if this instance is assignable; otherwise, <c>false</c>.</value>
        public override bool IsAssignable { get { return !_isReadOnly; } }


        /// <summary>
        /// Gets or sets the type of the automatic.
        /// </summary>
        /// <value>The type of the automatic.</value>
        public UbiDomain AutoType
        {
            set
            {
                // Only fills a missing type. An explicit type attribute, or an earlier AutoType
                // value, is never overwritten.
                if (_type == null)
                {
                    _type = value;
                }
            }
        }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        /// <value>The domain.</value>
        public override UbiDomain Domain
        {
            get
            {
                if (_type == null)
                {
                    throw ErrorHelper.GetValdazaError(null, UbiString.Format(EngineLocalizedStringsBase.ERR_PROPERTY_USE_BD, _name), _filePosition);
                }

                return _type;
            }
        }

        /// <summary>
        /// Get the current value of the property.
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="thisObj">thisObj</param>
        /// <returns>Value</returns>
        protected override object GetValuei(SbfContext context, object thisObj)
        {
            ProgEvalContext valdazaContext = (ProgEvalContext)context.ExpressionContext;
            // The store is chosen per scope from the current session, so the same property can
            // hold different values in Page, Session or Global storage.
            IVariableManager variableManager = valdazaContext.Session.GetVariableManager((ValdazaVariableScopeEnum)Scope);

            // A scope with no variable manager reads as null rather than failing.
            if (variableManager == null) return null;

            // The lookup key is the script plus _fqname, with _type passed along for the stored
            // value.
            return variableManager.GetVar(valdazaContext, _script, _fqname, _type);
        }

        protected override void SetValuei(SbfContext context, object thisObj, object value, bool isInitialAssign)
        {
            // Read-only properties reject every write except the initial assignment made from the
            // init block.
            if (_isReadOnly && !isInitialAssign)
            {
                throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_ASSIGN_READONLY + _name, _filePosition);
            }
            ProgEvalContext valdazaContext = (ProgEvalContext)context.ExpressionContext;
            IVariableManager variableManager = valdazaContext.Session.GetVariableManager((ValdazaVariableScopeEnum)Scope);

            // When no manager exists for the scope, the write is silently dropped.
            if (variableManager != null)
            {
                variableManager.SetVar(valdazaContext, _script, _fqname, value, isInitialAssign, _type);
            }
        }

        public override string Debugstring(int indent)
        {
            string s;

            StringBuilder buf = new StringBuilder(200);
            buf.Append("\n");
            buf.Append(MkIndent(indent));
            switch (_internalType)
            {
                case 0:
                    buf.Append("Property:\n");
                    break;
                case 1:
                    buf.Append("Parameter:\n");
                    break;
                case 2:
                    buf.Append("Property:\n");
                    break;
            }

            buf.Append(MkIndent(indent + 1));
            buf.Append("name  :" + _name + "\n");
            s = MkIndent(indent + 1);
            buf.Append(s);
            buf.Append("type  :" + _type + "\n");
            buf.Append(MkIndent(indent + 1));
            // Shows the initial value taken from the default, not the default expression itself.
            buf.Append("def v :" + ValdazaElement.GetInitialValue(_defValue) + "\n");

            return buf.ToString();
        }

        public override string Format(bool exact)
        {
            // Uses only the script name and the short name, e.g. "Cart.count", unlike Identifier,
            // which uses the full dotted name.
            return _script.Name + "." + _name;
        }

        public override string Name { get { return _name; } }


        public UbiExpression DefaultExpression { get { return ValdazaElement.GetExpression(_defValue); } }

        public override void AddEditConstraints(UbiEvaluationContext evalContext, object thisObj, string bindingName, UbiValidateConstraints constraints)
        {
            // Constraints come from the property's type, with this property passed as the target
            // expression.
            _type.AddPropertyConstraints(evalContext, thisObj, this, bindingName, constraints);
        }

        /// <summary>
        /// propagate
        /// </summary>
        /// <param name="operation">operation done</param>
        /// <param name="parameter">the target</param>
        /// <returns>true</returns>
        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            bool result = true;
            result = result && base.PropagateOperation(operation, parameter);
            // The && chain stops at the first false, so the default expression is skipped once the
            // base call fails.
            result = result && operation.ApplyTo(ValdazaElement.GetExpression(_defValue), parameter);
            return result;
        }

        public override string Identifier
        {
            get
            {
                UbiExpression p = ParentContext;
                if (p is Script)
                {
                    // Prefixes the script's own identifier to the dotted full name, so each
                    // property is told apart across scripts.
                    return ((Script)p).Identifier + _fqname;
                }
                return _fqname;
            }
        }

        /// <summary>
        /// compute the value of the property
        /// </summary>
        /// <param name="context"><see cref="SbfContext"/></param>
        /// <returns>the value</returns>
        public object GetValue(SbfContext context)
        {
            // Evaluates with no target object, because the value depends only on the context's
            // session and scope.
            return GetValue(context, null);
        }

        /// <summary>
        /// Sets the value of the property
        /// </summary>
        /// <param name="context"><see cref="SbfContext"/></param>
        /// <param name="thisObj">target of the property</param>
        /// <param name="val">new value</param>
        /// <param name="isInitialAssign">is it the first assignation</param>
        public void SetValue(SbfContext context, object thisObj, object val, bool isInitialAssign)
        {
            // Goes straight to SetValuei, so the read-only rule and scope lookup apply the same
            // way as for assignments.
            SetValuei(context, thisObj, val, isInitialAssign);
        }
    }
}

namespace Valdaza.Kernel.Tags.Progs.Scripting
{
    using System;
    using System.Collections;
    using System.ComponentModel;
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
    using System.Reflection;

    /// <summary>
    /// Script is the root of any script.
    /// </summary>
    public sealed class Script : ScriptExpression, UbiPropertyContainer, UbiBindable, IResolve, IVariableContext
    {
        #region Class Members

        /// <summary>
        /// ScriptDomain is the domain of all Scripts.
        /// </summary>
        public static readonly UbiDomain ScriptDomain = new UbiCSharpObject.Domain(typeof(Script));

        #endregion

        #region Members

        private readonly UbiHashtable _propertiesMap = new UbiHashtable();
        private readonly UbiHashtable _methodsMap = new UbiHashtable();

        private readonly UbiArrayList _properties = new UbiArrayList();
        private readonly UbiArrayList _methods = new UbiArrayList();

        private readonly Block _globalInitBlock;
        private readonly Block _sessionInitBlock;
        private readonly Block _pageInitBlock;
        private readonly Block _cookieInitBlock;
        private readonly Block _threadInitBlock;
        private readonly string _name;
        #endregion

        /// <summary>Gets the properties.</summary>
        /// <value>The properties.</value>
        public ICollection Properties { get {return _properties;} }

        /// <summary>Gets the methods.</summary>
        /// <value>The methods.</value>
        public ICollection Methods { get {return _methods;} }

        /// <summary>
        /// Constructs the script object represented by the Script node
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="name">The name of the script</param>
        /// <param name="scope">Scope</param>
        public Script(object source, string name, ValdazaVariableScopeEnum? scope) : base(source, null, 0)
        {
            _name = name;
            Scope = scope;

            // The numbers passed to the init blocks are 0 to 4, which is why MemberIndex begins
            // counting after 4.
            _sessionInitBlock = new Block(this, 0);
            _pageInitBlock = new Block(this, 1);
            _globalInitBlock = new Block(this, 2);
            _cookieInitBlock = new Block(this, 3);
            _threadInitBlock = new Block(this, 4);
            Source = source;
        }

        /// <summary>
        /// Gives the next member its position: it comes after the init blocks and every property
        /// and method added so far. Properties read this at construction time, so the value depends
        /// on the order in which members are added.
        /// </summary>
        public int MemberIndex { get { return 5 + _properties.Count + _methods.Count; } }

        /// <summary>
        /// Gets the initialize block.
        /// </summary>
        /// <param name="scope">The scope of the variable<see cref="ValdazaVariableScopeEnum"/>.</param>
        /// <returns>Initialize <see cref="Block"/></returns>
        /// <exception cref="ValdazaError">Bad access scope</exception>
        public Block GetInitBlock(ValdazaVariableScopeEnum? scope)
        {
            // The Stat scope maps to the global init block. A null or unknown scope throws.
            if (scope == ValdazaVariableScopeEnum.Stat) return _globalInitBlock;
            if (scope == ValdazaVariableScopeEnum.Page) return _pageInitBlock;
            if (scope == ValdazaVariableScopeEnum.Session) return _sessionInitBlock;
            if (scope == ValdazaVariableScopeEnum.Cookie) return _cookieInitBlock;
            if (scope == ValdazaVariableScopeEnum.Thread) return _threadInitBlock;
            throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_BAD_SCOPE + scope, _filePosition);
        }


        /// <summary>
        /// Add a property to a script
        /// </summary>
        /// <param name="name">Name of the property</param>
        /// <param name="exp">New property</param>
        /// <exception cref="UbiException">A property with this name already exists</exception>
        public void AddProperty(string name, UbiExpression exp)
        {
            // A name that is already present with a null value is not caught as a duplicate. After
            // compilation, the read-only maps reject additions.
            if (_propertiesMap[name] != null)
            {
                throw new UbiException("duplicate property: " + _name + "." + name);
            }
            _propertiesMap[name] = exp;
            _properties.Add(exp);
        }

        /// <summary>
        /// Add a method to the script
        /// </summary>
        /// <param name="method">A method</param>
        /// <exception cref="UbiException">A method with the name of the method already exists</exception>
        public void AddMethod(MethodDeclaration method)
        {
            if (_methodsMap[method.Name] != null)
            {
                throw new UbiException("duplicate method: " + _name + "." + method.Name);
            }
            _methodsMap[method.Name] = method;
            _methods.Add(method);
        }

        /// <summary>
        /// Compiles the subexpressions of the script
        /// </summary>
        /// <param name="compileContext">Context of the compilation </param>
        public override void CompileSubExpressions(ProgCompileContext compileContext)
        {
            // Compilation runs only once until Invalidate clears the flag.
            if (IsCompiled) return;

            // The script is pushed as the "this" type and given its own scope, so members resolve
            // against this script. Both are popped in reverse order in the finally block.
            compileContext.PushThisType(this);
            compileContext.PushScope(true);
            try
            {
                // Init blocks compile before properties and methods. They compile in the order
                // global, session, page, cookie, thread, which is not the order they were created
                // in.
                _globalInitBlock.CompileSubExpressions(compileContext);
                _sessionInitBlock.CompileSubExpressions(compileContext);
                _pageInitBlock.CompileSubExpressions(compileContext);
                _cookieInitBlock.CompileSubExpressions(compileContext);
                _threadInitBlock.CompileSubExpressions(compileContext);

                for (int i = 0; i < _properties.Count; i++)
                {
                    UbiExpression p = (UbiExpression)_properties[i];
                    if (p is Property)
                    {
                        ((Property)p).CompileSubExpressions(compileContext);
                    }
                }
                for (int i = 0; i < _methods.Count; i++)
                {
                    ((MethodDeclaration)_methods[i]).CompileSubExpressions(compileContext);
                }

                // Once compilation succeeds, members can no longer be added. If compilation
                // throws, the collections stay writable and IsCompiled stays false.
                _properties.SetReadOnly();
                _methods.SetReadOnly();
                _propertiesMap.SetReadOnly();
                _methodsMap.SetReadOnly();

                IsCompiled =  true;
            }
            finally
            {
                compileContext.PopScope();
                compileContext.PopThisType();
            }
        }

        /// <summary>Gets the scope.</summary>
        /// <value>Scope of the script</value>
        public ValdazaVariableScopeEnum? Scope { get; }

        /// <summary>Gets the name.</summary>
        /// <value>Name of the script</value>
        public override string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>Gets the name.</summary>
        /// <value>Key of the instance</value>
        public override string Key { get { return _name + VariantKey; } }

        /// <summary>
        /// Subs the init properties.
        /// </summary>
        /// <param name="evalContext">eval context</param>
        public override void SubInitProperties(ProgEvalContext evalContext)
        {
            // At start-up, every property whose type is a property container but holds no value
            // gets a new instance. Interface types are skipped because they cannot be
            // instantiated. The instance is stored as an initial assignment, so read-only
            // properties are filled as well.
            using (SbfContext context = SbfContext.FromExpressionContext(evalContext))
            {
                for (int i = 0; i < _properties.Count; i++)
                {
                    UbiExpression p = (UbiExpression)_properties[i];
                    if (p is Property)
                    {
                        Property prop = (Property)p;
                        // Domain throws for a property whose type was never declared or inferred.
                        UbiDomain domain = prop.Domain;
                        Type propType = domain.Type;

                        if (typeof(UbiPropertyContainer).IsAssignableFrom(propType))
                        {
                            object val = prop.GetValue(context, null);
                            if (val == null && !propType.IsInterface)
                            {
                                try
                                {
                                    if (domain is UbiBaseObject.Factory)
                                    {
                                        val = ((UbiBaseObject.Factory)domain).NewInstance();
                                    }
                                    else
                                    {
                                        val = UbiReflect.Instantiate(propType);
                                    }
                                    ((UbiExpression)prop).SetValue(context, null, val, true);
                                }
                                catch (Exception e)
                                {
                                    throw ErrorHelper.GetValdazaError(e, UbiString.Format(EngineLocalizedStringsBase.ERR_ASSIGNING_PROPERTY, prop.Name, propType.Name), _filePosition);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Gets the value.</summary>
        /// <param name="context">SiBF context</param>
        /// <param name="thisObj">this Obj</param>
        /// <value>The value.</value>
        protected override object GetValuei(SbfContext context, object thisObj)
        {
            // An uncompiled script backed by a program is compiled on demand. The program's script
            // is returned, which may be a different object from this one.
            if (!IsCompiled && Source is ValdazaProg)
            {
                ValdazaProg prog = (ValdazaProg)Source;
                prog.Compile(((ProgEvalContext)context.ExpressionContext).CompileContext, false);
                return prog.Script;
            }

            return this;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="thisObj">this obj</param>
        /// <param name="value">value</param>
        /// <param name="isInitialAssign">Is initial  assign? </param>
        /// 
        protected override void SetValuei(SbfContext context, object thisObj, object value, bool isInitialAssign)
        {
            // Assigning the script to itself does nothing.
            if (value == this) return;
            base.SetValuei(context, thisObj, value, isInitialAssign);
        }

        /// <summary>Gets the domain.</summary>
        /// <value>The domain.</value>
        public override UbiDomain Domain { get { return UbiDomain.ForType(typeof(Script)); } }

        /// <summary>
        /// Resolve the expression from a name.
        /// </summary>
        /// <param name="name">Name</param>
        /// <returns>An<see cref="UbiExpression"/></returns>
        public UbiExpression ResolveName(string name)
        {
            UbiExpression expression = null;
            // Properties take precedence over methods when both share a name.
            expression = (UbiExpression)_propertiesMap[name];
            if (expression == null)
            {
                expression = (UbiExpression)_methodsMap[name];
            }

            return expression;
        }

        /// <summary>Gets the source of the script.</summary>
        /// <value>The source.</value>
        public object Source { get; }

        /// <summary>
        /// Add constraints for the edition of the a expression. form the property container's validity.
        /// </summary>
        /// <param name="evalContext">Context</param>
        /// <param name="expression">Expression</param>
        /// <param name="bindingName">Binding name</param>
        /// <param name="validateConstraints">Constraints</param>
        public void AddPropertyConstraints(UbiEvaluationContext evalContext, UbiExpression expression, string bindingName, UbiValidateConstraints validateConstraints)
        {
            object thisObj = this;

            using (SbfContext context = SbfContext.FromExpressionContext(evalContext))
            {
                // When the script has a member named by FilterTargetPropertyName, constraints are
                // evaluated against that member's value instead of against the script.
                UbiExpression targetExpr = ResolveName(ValdazaHelper.FilterTargetPropertyName);
                if (targetExpr != this && targetExpr != null)
                {
                    thisObj = targetExpr.GetValue(context, null);
                }

                expression.AddEditConstraints(evalContext, thisObj, bindingName, validateConstraints);

                // For a field reached through a property, the object held by that property can
                // also add its own constraints.
                if (expression is UbiJavaFieldExpression)
                {
                    UbiExpression propExpr = ((UbiJavaFieldExpression)expression).Target;
                    if (propExpr is Property)
                    {
                        object prop = ((Property)propExpr).GetValue(context, null);
                        if (prop is UbiPropertyContainer)
                        {
                            ((UbiPropertyContainer)prop).AddPropertyConstraints(evalContext, expression, bindingName, validateConstraints);
                        }
                    }
                }

                // When the script defines addValidateConstraintForField, it runs with the
                // constraints as its first argument and the expression text as its second. This
                // happens inside its own stack frame, which is always closed. The method must
                // declare at least two parameters.
                MethodDeclaration method = (MethodDeclaration)_methodsMap["addValidateConstraintForField"];
                if (method != null)
                {
                    int openStackFrame = evalContext.OpenStackFrame();

                    try
                    {
                        method.GetParameterExpression(0).SetValue(context, null, validateConstraints, true);
                        method.GetParameterExpression(1).SetValue(context, null, expression + "", true);

                        method.GetValue(context, null);
                        return;
                    }
                    finally
                    {
                        evalContext.CloseStackFrame(openStackFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Validate the script and each property
        /// </summary>
        /// <param name="evalContext">Evaluation context</param>
        /// <param name="formErrors">Errors</param>
        public void Validate(UbiEvaluationContext evalContext, UbiErrorContainer formErrors)
        {
            using (SbfContext context = SbfContext.FromExpressionContext(evalContext))
            {
                for (int i = 0; i < _properties.Count; i++)
                {
                    // Nested property containers are validated first. The script's own validate
                    // method then runs, with formErrors as its first parameter.
                    object prop = ((UbiExpression)_properties[i]).GetValue(context, null);
                    if (prop is UbiPropertyContainer)
                    {
                        ((UbiPropertyContainer)prop).Validate(evalContext, formErrors);
                    }
                }

                MethodDeclaration method = (MethodDeclaration)_methodsMap["validate"];
                if (method != null)
                {
                    int openStackFrame = evalContext.OpenStackFrame();

                    try
                    {
                        method.GetParameterExpression(0).SetValue(context, null, formErrors, true);
                        method.GetValue(context, null);
                        return;
                    }
                    finally
                    {
                        evalContext.CloseStackFrame(openStackFrame);
                    }
                }
            }
        }

        /// <summary>Gets a value indicating whether this instance is editable.</summary>
        /// <value><c>true</c> if this instance is editable; otherwise, <c>false</c>.</value>
        [ReadOnly(true), Browsable(false)]
        public bool IsEditable { get { return true; } }

        /// <summary>Determines whether the specified property name is editable.</summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns><c>true</c> if the specified property name is editable; otherwise, <c>false</c>.</returns>
        public bool IsPropertyEditable(string propertyName)
        {
            // A name that is not a property counts as editable. A Property is editable unless it
            // is read-only. A member that is not a Property would make this cast throw.
            Property property = (Property)_propertiesMap[propertyName];
            if (property == null)
            {
                return true;
            }
            if (property.IsAssignable) return true;
            return false;
        }

        /// <summary>The object watchdog's binding key</summary>
        /// <value>The binding key.</value>
        public object BindingKey { get; set; }


        /// <summary>
        /// Returns the debug string
        /// </summary>
        /// <returns><see cref="System.String"/></returns>
        public string Debugstring() { return Debugstring(0); }



        public override string Format(bool exact)
        {
            return _name;
        }

        /// <summary>
        /// Returns the debug string
        /// </summary>
        /// <param name="indent">indent</param>
        /// <returns><see cref="System.String"/></returns>
        public override string Debugstring(int indent)
        {
            StringBuilder buf = new StringBuilder(500);
            for (int i = 0; i < _properties.Count; i++)
            {
                UbiExpression p = (UbiExpression)_properties[i];
                if (p is Property)
                {
                    Property prop = (Property)p;
                    buf.Append(prop.Debugstring(indent + 1));
                }
            }
            for (int i = 0; i < _methods.Count; i++)
            {
                MethodDeclaration p = (MethodDeclaration)_methods[i];
                buf.Append(p.Debugstring(indent + 1));
            }

            return buf.ToString();
        }

        public string VariantKey
        {
            get
            {
                // Customizable sources add a variant suffix to Key and VarContextKey. Other
                // sources add nothing.
                if (Source is UbiCustomizable)
                {
                    return ((UbiCustomizable)Source).VariantKey;
                }
                return "";
            }
        }
        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            bool result = true;

            for (int i = 0; i < _properties.Count; i++)
            {
                UbiExpression p = (UbiExpression)_properties[i];
                result = result && p.PropagateOperation(operation, parameter);
            }

            for (int i = 0; i < _methods.Count; i++)
            {
                MethodDeclaration p = (MethodDeclaration)_methods[i];
                result = result && p.PropagateOperation(operation, parameter);
            }

            return result;
        }

        /// <summary>Gets or sets a value indicating whether [already verify].</summary>
        /// <value><c>true</c> if [already verify]; otherwise, <c>false</c>.</value>
        public bool AlreadyVerify { get; set; }

        /// <summary>Gets or sets a value indicating whether [already check in progress].</summary>
        /// <value><c>true</c> if [already check in progress]; otherwise, <c>false</c>.</value>
        public bool AlreadyCheckInProgress { get; set; }

        /// <summary>Gets or sets a value indicating whether this instance is compiled.</summary>
        /// <value><c>true</c> if this instance is compiled; otherwise, <c>false</c>.</value>
        public bool IsCompiled { get; private set; }

        /// <summary>
        /// The "#" keeps the name and the variant apart in the key. For example, name "S" with
        /// variant "v" gives "S#v".
        /// </summary>
        public string VarContextKey { get { return Name +"#"+VariantKey; } }

        public void InitVar(ProgEvalContext evalContext, ValdazaVariableScopeEnum? scope)
        {
            using (SbfContext valdazaContext = SbfContext.FromExpressionContext(evalContext))
            {
                // Runs the init block for one scope, which assigns default values to that scope's
                // properties. It throws for a scope GetInitBlock does not know.
                GetInitBlock(scope).GetValue(valdazaContext, null);
            }
        }

        /// <summary>
        /// Invalidates this instance.
        /// </summary>
        public void Invalidate()
        {
            // This only clears the flag. The collections stay read-only, so a recompile can run
            // again but cannot add members.
            IsCompiled = false;
        }

        /// <summary>Gets the identifier.</summary>
        /// <value>The identifier.</value>
        public override string Identifier
        {
            get
            {
                if (Source is ValdazaProg)
                {
                    return ((ValdazaProg)Source).FullKey;
                }
                return null;
            }
        }
    }
}

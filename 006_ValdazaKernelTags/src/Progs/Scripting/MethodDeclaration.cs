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
    /// A method declaration
    /// </summary>
    public class MethodDeclaration : ScriptExpression
    {
        /// <summary>
        /// Represent a parameter of the method  declaration
        /// </summary>
        public class Parameter 
        {
            internal Parameter(string name, UbiDomain domain)
            {
                Name = name;
                Domain = domain;
            }

            /// <summary>
            /// Name of the parameter
            /// </summary>
            /// <value>The name.</value>
            public string Name { get; }

            /// <summary>
            /// Domain of the parameter
            /// </summary>
            /// <value>The domain.</value>
            public UbiDomain Domain { get; }

            /// <summary>
            /// Expression of the parameter
            /// </summary>
            /// <value>The expression.</value>
            internal UbiVariableExpression Expression { get; private set; }

            /// <summary>
            /// Binds the parameter as a local of the scope that is open at call time, so it must
            /// run inside the method's pushed scope. Until it runs, Expression is null and GetValue
            /// would fail.
            /// </summary>
            internal void Compile(UbiCompilationContext context)
            {
                Expression = context.Scope.AddLocalVariable(Name, Domain);
            }

            /// <summary>
            /// computes  the value of a parameter
            /// </summary>
            /// <param name="context">context</param>
            /// <returns>A value</returns>
            public object GetValue(SbfContext context)
            {
                return Expression.GetValue(context, null);
            }
        }

        private readonly UbiArrayList _parameters = new UbiArrayList();
        private readonly string _name;
        private readonly UbiDomain _returnType;
        protected Block _body;

        /// <summary>
        /// Creates an instance of <see cref="MethodDeclaration"/>
        /// </summary>
        /// <param name="source">Source of the method's definition</param>
        /// <param name="parent">parent object</param>
        /// <param name="memberIndex">order of the method in the <see cref="Script"/>'s members</param>
        /// <param name="context">kernel's context</param>
        /// <param name="name">name of the method</param>
        /// <param name="returnType">return type of the method</param>
        public MethodDeclaration(object source, ScriptExpression parent, int memberIndex, ProgCompileContext context, string name, string returnType)
            : base(source, parent, memberIndex)
        {
            _name = name;
            // A null return type means the method returns nothing, so it gets the context's void
            // domain. CompileSubExpressions compares against that same object to decide whether a
            // return value is required.
            _returnType = returnType == null ? context.VoidType : context.ResolveType(returnType);
            // Every method starts with an empty body, so the null checks on _body below only
            // matter when a subclass clears the protected field.
            _body = new Block(this, 0);
        }

        /// <summary>Body of the method </summary>
        /// <value>The body.</value>
        public Block Body { get { return _body; } }

        /// <summary>Name of the method</summary>
        /// <value>The name.</value>
        public override string Name { get { return _name; } }

        /// <summary>
        /// Compiles  everything
        /// </summary>
        /// <param name="compileContext">context</param>
        /// <returns>An <see cref="UbiExpression"/></returns>
        public override UbiExpression Recompile(UbiCompilationContext compileContext)
        {
            CompileSubExpressions((ProgCompileContext)compileContext);
            return this;
        }
        /// <summary>
        /// Compiles all method's expression
        /// </summary>
        /// <param name="compileContext">The compile context.</param>
        /// <exception cref="UbiException"> If the compilation faild</exception>
        public override void CompileSubExpressions(ProgCompileContext compileContext)
        {
            // Parameters and body share one fresh scope, so parameter names are visible in the
            // body and leave no trace after the method. The finally block always pops it, even
            // when compilation throws.
            compileContext.PushScope(true);
            try
            {

                // Parameters are compiled before the body so that names in the body resolve to
                // these local variables.
                for (int i = 0; i < _parameters.Count; i++)
                {
                    ((Parameter)_parameters[i]).Compile(compileContext);
                }


                if (_body != null)
                {
                    // The return domain is set on the scope before the body compiles, so return
                    // statements inside it can be checked against the declared type.
                    compileContext.Scope.ReturnDomain = _returnType;
                    _body.CompileSubExpressions(compileContext);

                    try
                    {
                        // CheckAbruptCompletion reports whether every path through the body ends
                        // abruptly, for example with a return. A method with a non-void type whose
                        // body can fall off the end is rejected.
                        bool isComplete = _body.CheckAbruptCompletion();

                        if (_returnType != compileContext.VoidType && !isComplete)
                        {
                            throw new UbiException("method " + Name + " does not always return a value");
                        }

                    }
                    catch (Exception e)
                    {
                        // Every failure in this check, including the "does not always return"
                        // error above, is wrapped so that the message names the method.
                        throw new UbiException(e, "error while compiling method: " + Name);
                    }
                }
                // After the first compile the parameter list is frozen, so CreateParameter cannot
                // be used after compilation.
                _parameters.SetReadOnly();

            }
            finally
            {
                compileContext.PopScope();
            }
        }

        /// <summary>Gets the domain.</summary>
        /// <value>The domain.</value>
        public override UbiDomain Domain { get { return _returnType; } }

        /// <summary>
        /// Creates a parameter
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="name">name of the parameter</param>
        /// <param name="domain">domain of the parameter</param>
        /// <returns>A MethodDeclaration.Parameter</returns>
        public Parameter CreateParameter(ProgCompileContext context, string name, UbiDomain domain)
        {
            Parameter parameter = new Parameter(name, domain);
            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Gets the parameter at the specified index.
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>Parameter</returns>
        public Parameter GetParameter(int index)
        {
            // Returns null for an index past the end instead of throwing. A negative index still
            // reaches the list and is not guarded here.
            return index < _parameters.Count ? (Parameter)_parameters[index] : null;
        }

        /// <summary>
        /// Gets the parameter's expression at the specified index.
        /// </summary>
        /// <param name="index">Index of the parameter</param>
        /// <returns>Parameter's <see cref="UbiVariableExpression"/></returns>
        public UbiVariableExpression GetParameterExpression(int index)
        {
            // This is null both for an out-of-range index and for a parameter that has not been
            // compiled yet.
            return index < _parameters.Count ? ((Parameter)_parameters[index]).Expression : null;
        }

        /// <summary>
        /// Gets the <see cref="System.Int32"/>  of paramters.
        /// </summary>
        /// <value>Number of parameters</value>
        public int ParameterCount { get { return _parameters.Count; } }

        /// <summary>
        /// Resolves a <see cref="UbiExpression"/>  from its name.
        /// </summary>
        /// <param name="name">Name of the extpression</param>
        /// <returns>An <see cref="UbiExpression"/></returns>
        public UbiExpression ResolveName(string name)
        {
            // Lookup is a linear, ordinal, case-sensitive search in declaration order. With
            // duplicate names, the first parameter wins.
            for (int i = 0; i < _parameters.Count; i++)
            {
                Parameter parameter = (Parameter)_parameters[i];
                if (parameter.Name.Equals(name)) return parameter.Expression;
            }

            return null;
        }

        /// <summary>
        /// compute the value of the method's return
        /// </summary>
        /// <param name="context"><see cref="SbfContext"/></param>
        /// <param name="thisObj">A <see cref="object"/></param>
        /// <returns>the method's return</returns>
        protected override object GetValuei(SbfContext context, object thisObj)
        {
            // The method's value is the value of its body, evaluated with the caller's context and
            // thisObj.
            return _body == null ? null : _body.GetValue(context, thisObj);
        }

        public override string Debugstring(int indent)
        {
            StringBuilder buf = new StringBuilder(200);

            buf.Append("\n\n________________________________________________________________\n");
            buf.Append(MkIndent(indent));
            buf.Append("Method " + _name + ":\n");

            for (int i = 0; i < _parameters.Count; i++)
            {
                var p = GetParameterExpression(i);
                buf.Append(p.DebugString(indent + 1));
            }

            if (_body != null)
            {
                buf.Append(_body.Debugstring(indent + 1));
            }
            buf.Append("________________________________________________________________\n\n");


            return buf.ToString();
        }

        public override string Format(bool exact)
        {
            string text = _name + "(";

            for (int i = 0; i < _parameters.Count; i++)
            {
                // Each parameter is appended by its name, with ", " between entries. For
                // two parameters this gives "name(a, b)".
                text += i > 0 ? ", " + GetParameter(i).Name : "" + GetParameter(i).Name;
            }

            return text + ")";
        }

        public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
        {
            bool result = true;
            // The && short-circuits, so once the base returns false the body is not visited at
            // all.
            result = result && base.PropagateOperation(operation, parameter);

            if (_body != null)
            {
                result = result && _body.PropagateOperation(operation, parameter);
            }
            return result;
        }

        public override string Identifier
        {
            get
            {
                UbiExpression p = ParentContext;
                if (p is Script)
                {
                    // Inside a script, the script's identifier is joined directly to the method
                    // name with no separator.
                    return ((Script)p).Identifier + _name;
                }
                return _name;
            }
        }
    }
}

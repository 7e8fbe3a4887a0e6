/*
 * Defines the pageParam tag, a conditional element that declares a named, typed parameter with a
 * value expression. The value text is parsed into _value, compiled in CompileExpression and
 * evaluated to a string by GetValue. During CompileI, after the base work, ParamType is resolved
 * to a domain and a local variable with the element's Name is added to the compile scope if none
 * exists yet.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.CoreElements;
using System.CodeDom;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Core.Compiler;
using Sage.Shared.Core;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_page_param : ValdazaConditionalElement
    {
        public valdaza_page_param(object parent)
            : base(FACTORY, parent)
        {
        }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Scripting")]
        public string ParamType { get; set; }
        public string GetParamType()
        {
            return ParamType;
        }

        /// <summary>
        /// Holds the parsed value until CompileExpression replaces it with the compiled form; the
        /// Value property formats it back to text.
        /// </summary>
        object _value;
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Scripting")]
        public string Value
        {
            get { return Format(_value); }
            set { _value = Parse(value); }
        }

        public string GetValue(ProgEvalContext evalCtx)
        {
            return GetStringValue(_value, evalCtx);
        }

        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
            _value = Compile("valdaza_page_param@value", _value, compileContext);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so when the base returns false the value expression is
        /// not visited.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return (base.PropagateOperationToExpression(operation, parameter) &&
                    operation.ApplyTo(GetExpression(_value), parameter));
        }

        public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
        {
            base.CompileI(compileContext, ignoreChild);
            UbiScope scope = compileContext.Scope;
            UbiDomain domain = compileContext.ResolveType(ParamType);
            // If two params share a name, the first one's variable and domain are kept and the
            // later type is ignored.
            if (scope.LookupLocalVariable(this.Name) == null)
                scope.AddLocalVariable(this.Name, domain);
        }

        public static Factory FACTORY = new Factory("valdaza_page_param", "pageParam", "valdaza-render", typeof(valdaza_page_param));
        [GlobalizedObjectAttribute("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaConditionalElement.Factory
        {
            public readonly UbiValdazaProperty ParamTypeProperty;
            public readonly UbiValdazaProperty ValueProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // paramType has no expression mode, while value is marked OnlyExpression.
                ParamTypeProperty = new UbiValdazaProperty(this, "paramType", "type", UbiString.DefaultDomain);
                ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.OnlyExpression);
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_page_param(parent);
            }

            public override bool IsEditEnabled
            {
                get { return true; }
            }

            public override bool IsAbstract
            {
                get { return false; }
            }
        }
    }

}

/*
 * Represents a param tag that declares one method parameter. BuildVariable compiles the paramType
 * text into a domain through the context's expression compiler and registers a parameter under the
 * element's identifier. The value text is parsed when set and formatted back when read.
 * CompileExpression compiles that value after the base component has compiled. The nested Factory
 * defines the paramType and value properties, and the static FACTORY instance is passed to every
 * constructor call.
 */
using System.ComponentModel;

using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Tags.Progs.Scripting;

namespace Valdaza.Kernel.Tags.Progs
{
    public sealed class ValdazaParam : ValdazaComponent
    {
        public void BuildVariable(MethodDeclaration method, ProgCompileContext context)
        {
            string name = Identifier;
            // ParamType holds the domain as source text. It is resolved here, at build time.
            UbiDomain dom = ((UbiExpressionCompiler)context.ExpressionCompiler).CompileDomain(ParamType);
            method.CreateParameter(context, name, dom);           

        }

        public ValdazaParam(object parent) : base(FACTORY, parent)
        {
        }

        public class Factory : ValdazaComponent.Factory
        {
            #region Properties Definition

            public readonly UbiValdazaProperty ParamTypeProperty;
            public readonly UbiValdazaProperty ValueProperty;

            #endregion

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                ParamTypeProperty = new UbiValdazaProperty(this, "paramType", "type", UbiString.DefaultDomain);
                // Unlike paramType, value may hold an expression as well as plain text.
                ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain,
                    ValdazaExpressionModeEnum.AllowExpression);
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                var prm = new ValdazaParam(parent);
                return prm;
            }
            public override bool IsEditEnabled { get { return false; } }
            public override bool IsAbstract { get { return false; } }
        }

        /// <summary>
        /// Holds the parsed form of Value. After CompileExpression it holds the compiled form.
        /// </summary>
        private object _value;

        #region Valdaza properties : paramType, value

        //
        // paramType ValdazaBuilder property. 
        //
        // This parameter's type.
        //
        // Name ? "paramType", "type"
        // Tag ? "valdaza-prog:paramType", "type"
        // Domain ? UbiString.DefaultDomain

        [ReadOnly(true), Category("Scripting")]
        public string ParamType { get; set; }

        public string GetParamType()
        {
            return ParamType;
        }


        //
        // value ValdazaBuilder property. 
        //
        // Name ? "value", "value"
        // Tag ? "valdaza-prog:value", "value"
        // Domain ? UbiString.DefaultDomain

        [ReadOnly(true), Category("Scripting")]
        public string Value
        {
            // Reading Value formats the stored object back to text, so it reflects the latest
            // parse or compile.
            get { return (Format(_value)); }
            set { _value = Parse(value); }
        }

        public string GetValue(ProgEvalContext evalCtx)
        {
            return (GetStringValue(_value, evalCtx));
        }


        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
            // The base component compiles first, then this element's value.
            _value = Compile("ValdazaParam@value", _value, compileContext);

        }

        #region UbiOperation (experimental)
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // Base propagation runs first. The value expression is visited only if base
            // propagation returns true.
            return (true)
            && base.PropagateOperationToExpression(operation, parameter)
            && operation.ApplyTo(GetExpression(_value), parameter);

        }
        #endregion
        #endregion

        public static Factory FACTORY = new Factory("ValdazaParam", "param", "valdaza-prog", typeof(ValdazaParam));
    }
}

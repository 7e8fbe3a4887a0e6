/*
 * Defines the validate render tag, which holds value, prompt and source expressions plus a
 * validation type, operator and data type. The expressions are parsed in the property setters,
 * compiled in CompileExpression and visited in PropagateOperationToExpression. BeginRender
 * evaluates them in the render context's eval context, builds a UbiValidateElement from all six
 * settings and hands it to the context with index 0. IsMandatoryValidation and IsCompareValidation
 * only compare the stored validation type.
 */
using System;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Operation;
using Valdaza.Kernel.Core.Render;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Desktop.Design;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_validate : ValdazaRenderElement
    {
        /// <summary>
        /// These hold the parsed property text until CompileExpression replaces each with its
        /// compiled form; Format renders them back for the property getters.
        /// </summary>
        private object _value;
        private object _prompt;
        private object _source;

        public valdaza_validate(object parent)
            : base(FACTORY, parent)
        {
        }

        [System.ComponentModel.Category("BaseParameter")]
        public string Value
        {
            get { return Format(_value); }
            set { _value = ValdazaElement.Parse(value); }
        }

        public string GetValue(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_value, evalCtx);
        }

        [System.ComponentModel.Category("BaseParameter")]
        public string Prompt
        {
            get { return Format(_prompt); }
            set { _prompt = ValdazaElement.Parse(value); }
        }

        public string GetPrompt(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_prompt, evalCtx);
        }

        [System.ComponentModel.Category("BaseParameter")]
        public string Source
        {
            get { return Format(_source); }
            set { _source = ValdazaElement.Parse(value); }
        }

        public string GetSource(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_source, evalCtx);
        }

        /// <summary>
        /// Edited through UbiNullEnumConverter; it is read back unchanged by GetValidationType.
        /// </summary>
        [System.ComponentModel.Category("BaseParameter")]
        [System.ComponentModel.TypeConverter(typeof(UbiNullEnumConverter))]
        public UbiValidateElement.ValidationTypeEnum ValidationType { get; set; }

        public UbiValidateElement.ValidationTypeEnum GetValidationType()
        {
            return ValidationType;
        }

        [System.ComponentModel.Category("BaseParameter")]
        [System.ComponentModel.TypeConverter(typeof(UbiNullEnumConverter))]
        public UbiValidateElement.OperatorEnum Operator { get; set; }

        public UbiValidateElement.OperatorEnum GetOperator()
        {
            return Operator;
        }

        /// <summary>
        /// Hidden from the property browser, yet still set through the dataType property the
        /// factory registers.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public UbiValidateElement.FieldTypeEnum DataType
        {
            get; set;
        }

        public UbiValidateElement.FieldTypeEnum GetDataType()
        {
            return DataType;
        }

        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
            _value = Compile("valdaza_validate@value", _value, compileContext);
            _prompt = Compile("valdaza_validate@prompt", _prompt, compileContext);
            _source = Compile("valdaza_validate@source", _source, compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // Visits in the order base, value, prompt, source; a false from any step stops the
            // later ones and is returned.
            return (base.PropagateOperationToExpression(operation, parameter) &&
                    operation.ApplyTo(GetExpression(_value), parameter) &&
                    operation.ApplyTo(GetExpression(_prompt), parameter) &&
                    operation.ApplyTo(GetExpression(_source), parameter));
        }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
        {
            ProgEvalContext evalCX = ctx.EvalContext;

            // Source, prompt and value are each evaluated as strings against the current eval
            // context on every BeginRender, so their results depend on that context's state at
            // render time.
            UbiValidateElement val = new UbiValidateElement(GetSource(evalCX), GetValidationType(), GetPrompt(evalCX));
            val.Operator = GetOperator();
            val.Value = GetValue(evalCX);

            val.ValidationType = GetValidationType();
            val.Type = this.GetDataType();

            // The element is inserted with index 0 rather than appended.
            ctx.InsertValidateElement(0, val);

            // No path returns anything but Continue.
            return ValdazaRenderResult.Continue;
        }

        /// <summary>
        /// Only the stored type is compared; the ctx argument is not read.
        /// </summary>
        public bool IsMandatoryValidation(ProgEvalContext ctx)
        {
            return (GetValidationType() == UbiValidateElement.ValidationTypeEnum.Mandatory);
        }

        public bool IsCompareValidation(ProgEvalContext ctx)
        {
            return (GetValidationType() == UbiValidateElement.ValidationTypeEnum.Compare);
        }

        /// <summary>
        /// Registers the tag as "validate" under the "valdaza-render" prefix; CreateObject builds an
        /// instance for every parsed tag.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_validate", "validate", "valdaza-render", typeof(valdaza_validate));
        /// <summary>
        /// Names the ValdazaGenericStringsBase resource class shown above, which reads its strings
        /// by key through a ResourceManager.
        /// </summary>
        [GlobalizedObjectAttribute("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderElement.Factory
        {
            public readonly UbiValdazaProperty ValueProperty;
            public readonly UbiValdazaProperty PromptProperty;
            public readonly UbiValdazaProperty SourceProperty;
            public readonly UbiValdazaProperty ValidationTypeProperty;
            public readonly UbiValdazaProperty OperatorProperty;
            public readonly UbiValdazaProperty DataTypeProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // The three string properties are marked OnlyExpression; the three enum properties
                // below take only their enum domain.
                ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.OnlyExpression);
                PromptProperty = new UbiValdazaProperty(this, "prompt", "prompt", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.OnlyExpression);
                SourceProperty = new UbiValdazaProperty(this, "source", "source", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.OnlyExpression);
                ValidationTypeProperty = new UbiValdazaProperty(this, "validationType", "type", UbiValidateElement.ValidationTypeEnum.DefaultDomain);

                OperatorProperty = new UbiValdazaProperty(this, "operator", "operator", UbiValidateElement.OperatorEnum.DefaultDomain);
                DataTypeProperty = new UbiValdazaProperty(this, "dataType", "dataType", UbiValidateElement.FieldTypeEnum.DefaultDomain);
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_validate(parent);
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

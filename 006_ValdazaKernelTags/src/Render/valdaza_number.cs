/*
 * Defines the "number" render tag: a form element that registers validators for its field when
 * rendering begins, then hands off to the base render. It always adds a type validator, decimal or
 * integer, and adds a positive-value validator when requested. The Decimal and Positive flags are
 * kept as untyped values and read through Get methods that treat an unset value as false. The
 * nested Factory declares the "decimal", "positive" and "format" properties and builds instances.
 * Compilation and operation propagation only defer to the base class, because the tag adds no
 * expression fields of its own.
 */
using System;
using System.ComponentModel;

using Sage.Shared.Core;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;

using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdera.Desktop.Design;

namespace Valdaza.Kernel.Tags.Render
{	
	public sealed class valdaza_number : valdaza_formelement
	{
		public valdaza_number(object parent) : base(FACTORY, parent) {}
		
		// Parameters
		[Category("BaseParameter"), TypeConverter(typeof(UbiBooleanConverter))]
		public object Decimal { get; set; }
		/// <summary>
		/// An unset Decimal (null) yields false, so the field validates as an integer by default. A
		/// set value is converted with UbiBoolean.Unbox.
		/// </summary>
		public bool GetDecimal()
        {
            // The null check comes first because UbiBoolean.Unbox is only reached for a value that
            // was actually set.
            return Decimal == null ? false : UbiBoolean.Unbox(Decimal);
        }
		[Category("BaseParameter"), TypeConverter(typeof(UbiBooleanConverter))]
		public object Positive { get; set; }
		public bool GetPositive()
        {
            // Same rule as GetDecimal: an unset Positive means no positive check is registered in
            // BeginRender.
            return Positive == null ? false : UbiBoolean.Unbox(Positive);
        }

        // Properties
        public string Format { get; set; }
        public string GetFormat() { return Format; }
        
		#region overrides
		// compiler
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			// Format is a plain string property with no expression mode in the Factory, so no
			// extra compilation is needed here.
			base.CompileExpression(compileContext);
		}
        // Operation propagation
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return base.PropagateOperationToExpression(operation, parameter);
        }
		// Rendering service

		// BeginRender
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
        {
			// Exactly one type validator is always registered, keyed by the element's name or id
			// evaluated in the current context. Example: Decimal unset and Positive "true" gives
			// an Integer type validator with ERR_NUMBER, plus a Positive validator, so two
			// validators on the same field.
			if (this.GetDecimal())
			{
				UbiValidateElement validator = ctx.AddValidateElement(this.GetNameOrId(ctx.EvalContext), UbiValidateElement.FieldTypeEnum.Decimal);
				validator.ValidationType = UbiValidateElement.ValidationTypeEnum.Type;
				validator.Message = RenderLocalizedStringsBase.ERR_DECIMAL;
			}
			else
			{
				UbiValidateElement validator = ctx.AddValidateElement(this.GetNameOrId(ctx.EvalContext), UbiValidateElement.FieldTypeEnum.Integer);
				validator.ValidationType = UbiValidateElement.ValidationTypeEnum.Type;		
				validator.Message = RenderLocalizedStringsBase.ERR_NUMBER;
			}
			
			// The positive check is a separate validator with the Automatic field type, added on
			// top of the type validator, not instead of it.
			if (this.GetPositive())
			{
				UbiValidateElement validator = ctx.AddValidateElement(this.GetNameOrId(ctx.EvalContext), UbiValidateElement.FieldTypeEnum.Automatic);
				validator.ValidationType = UbiValidateElement.ValidationTypeEnum.Positive;		
				validator.Message = RenderLocalizedStringsBase.ERR_POSITIVE;
			}
		
			// The validators are registered before the base render runs.
			return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
		}
		#endregion
		
		#region meta
		/// <summary>
		/// Registers the tag as "number" under the "valdaza-render" prefix; CreateObject builds
		/// instances from it.
		/// </summary>
		public static new Factory FACTORY = new Factory("valdaza_number","number","valdaza-render",typeof(valdaza_number));
		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : valdaza_formelement.Factory
		{
			// parameters
			public readonly UbiValdazaProperty DecimalProperty;
			public readonly UbiValdazaProperty PositiveProperty;
            
            public readonly UbiValdazaProperty FormatProperty;
            
        	public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// Decimal and Positive use the boolean domain, matching the UbiBoolean.Unbox reads
				// in GetDecimal and GetPositive.
				this.DecimalProperty = new UbiValdazaProperty(this, "decimal", "decimal", UbiBoolean.DefaultDomain );
				this.PositiveProperty = new UbiValdazaProperty(this, "positive", "positive", UbiBoolean.DefaultDomain );
                
                // Format uses the string domain without PropExpression, so its text is stored as
                // given.
                this.FormatProperty = new UbiValdazaProperty(this, "format", "format", UbiString.DefaultDomain);
            }
            
			// create an instance of object for this factory
            public override UbiSerializableObject CreateObject(object parent) { return new valdaza_number(parent); }
            
            // Use this factory in Valdaza editor
            public override bool IsEditEnabled { get { return true; } }

            // Is available
            public override bool IsAbstract { get { return false; } }
		}
		#endregion
	}
}

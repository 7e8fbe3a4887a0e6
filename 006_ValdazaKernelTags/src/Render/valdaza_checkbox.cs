namespace Valdaza.Kernel.Tags.Render
{
	using System;
	using System.ComponentModel;

	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Domains;
	using Valdera.Kernel.Expressions;

	using Valdaza.Kernel.Core;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.CoreEnums;

	using Valdaza.Kernel.Tags.Enum;

	using Sage.Shared.Core;


	/// <summary>
	/// Checkbox form element; checked is an expression evaluated to a string, appearance an
	/// optional enum.
	/// </summary>
	public sealed class valdaza_checkbox : valdaza_formelement
	{
        private Object _checked;

		public valdaza_checkbox(Object parent) 
			: base(FACTORY, parent)
		{
		}

		#region property explicit accessors

		[Category("BaseParameter")]
		public string Checked
		{
            get
            {
                return Format(_checked);
            }
			set
			{
				// Parsed into an expression; the getter returns the formatted source text, not the
				// evaluated state.
				_checked = Parse(value);
			}
		}

		public String GetChecked(ProgEvalContext evalCtx)
		{
			// Returns the evaluated string, not a bool, so callers interpret the value themselves.
			return GetStringValue(_checked, evalCtx);
		}

		/// <summary>
		/// The null-aware converter lets the designer clear the value back to null, meaning unset.
		/// </summary>
		[Category("BaseParameter")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaCheckRadioAppearanceEnum? Appearance { get; set; }

		public ValdazaCheckRadioAppearanceEnum? GetAppearance()
		{
			return Appearance;
		}

		#endregion
		
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
			// Replaces the parsed checked expression with its compiled form, after the base has
			// compiled.
			_checked = Compile("valdaza_checkbox@checked", _checked, compileContext);
        }
		#region Case refactoring

		/// <summary>
		/// Perform operation on every expression element contained in this instance.
		/// This method is called during the design-time initialization sequence.
		/// What this function really does is simply allow automatic refactoring 
		/// when changing the name of a property.
		/// </summary>
		/// <param name="operation">The operation to perform.</param>
		/// <param name="parameter">A parameter to the operation to perform.</param>
		/// <returns>A boolean indicating whether the propagation has to continue or not.</returns>
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			// The base goes first; the checked expression is visited only if it lets propagation
			// continue.
			return
				true &&
				base.PropagateOperationToExpression(operation, parameter) &&
				operation.ApplyTo(GetExpression(_checked), parameter);
		}
		#endregion

		#region Factory

		static public Factory FACTORY =
			new Factory("valdaza_checkbox", "checkbox", "valdaza-render", typeof(valdaza_checkbox));

		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : valdaza_formelement.Factory
		{
			public readonly UbiValdazaProperty CheckedProperty;
			public readonly UbiValdazaProperty AppearanceProperty;

			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				CheckedProperty = new UbiValdazaProperty(this, "checked", "checked", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Compiled);
				// The enum domain is built with nulls accepted, matching the nullable property, so
				// an absent appearance is valid.
				AppearanceProperty = new UbiValdazaProperty(this, "appearance", "appearance", 
					UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaCheckRadioAppearanceEnum), /*nullAccepted*/true));
			}

			#region Generic properties

			public override UbiSerializableObject CreateObject(Object parent)
			{
				return new valdaza_checkbox(parent);
			}

			public override bool IsEditEnabled
			{
				get { return true; }
			}

			public override bool IsAbstract
			{
				get { return false; }
			}
			#endregion
		}
		#endregion
	}
}

namespace Valdaza.Kernel.Tags.Render
{
	using System;
	using System.ComponentModel;

	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Domains;
	using Valdera.Kernel.Expressions;

	using Valdaza.Kernel.Core;
	using Valdaza.Kernel.Core.Render;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.CoreEnums;
	
	using Sage.Shared.Core;


	/// <summary>
	/// Markup tag "anchor" with prefix "valdaza-render", carrying one expression-valued attribute,
	/// anchorName.
	/// </summary>
	public sealed class valdaza_anchor : ValdazaRenderElement
	{
        private Object _anchorName;

		public valdaza_anchor(Object parent) 
			: base(FACTORY, parent)
		{
		}

		#region properties accessors

		[Category("BaseParameter")]
		public string AnchorName
		{
            get
            {
                return Format(_anchorName);
            }
			set
			{
				// The raw attribute text is parsed into an expression object here; the getter
				// formats it back, so the designer always shows the source form.
				_anchorName = Parse(value);

			}
        }

		public String GetAnchorName(ProgEvalContext evalCtx)
		{
			return GetStringValue(_anchorName, evalCtx);
		}

		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
			// The key "valdaza_anchor@anchorName" names this attribute in compilation; the field is
			// replaced by its compiled form, so this must run before GetAnchorName is evaluated.
			_anchorName = Compile("valdaza_anchor@anchorName", _anchorName, compileContext);
        }
		#endregion


		#region Property propagation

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
			// Short-circuits: if the base stops propagation, the anchor expression is not visited.
			// The leading true only keeps the chain uniform.
			return
				true &&
				base.PropagateOperationToExpression(operation, parameter) &&
				operation.ApplyTo(GetExpression(_anchorName), parameter);
		}
		#endregion

		#region Factory

		/// <summary>
		/// Static factory shared by every instance; the constructor passes it to the base, so it
		/// must be initialised before any valdaza_anchor is created.
		/// </summary>
		static public Factory FACTORY =
			new Factory("valdaza_anchor", "anchor", "valdaza-render", typeof(valdaza_anchor));

		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : ValdazaRenderElement.Factory
		{
			public readonly UbiValdazaProperty AnchorNameProperty;

			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// Compiled mode is what makes CompileExpression and the rename propagation apply
				// to this attribute.
				AnchorNameProperty = new UbiValdazaProperty(this, "anchorName", "anchorName", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Compiled);
			}

			#region Generic properties

			public override UbiSerializableObject CreateObject(Object parent)
			{
				return new valdaza_anchor(parent);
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

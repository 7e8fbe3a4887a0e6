/*
 * Defines the "date" render tag, a form element whose factory creates instances for a parent and
 * reports the tag as concrete and editable. Each render first registers the element's name or id
 * with the rendering context as a field to check as a date. It then hands off to the base form
 * element's rendering and returns that result unchanged. Compiling expressions and propagating
 * operations add nothing beyond the base class.
 */
using System;
using System.Windows.Forms;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
	/// <summary>
	/// An input for dates.
	/// </summary>
	public sealed class valdaza_date : valdaza_formelement
	{

		/// <summary>
		/// Default factory.
		/// </summary>
		public static Factory FACTORY = new Factory("valdaza_date", "date", "valdaza-render", typeof(valdaza_date));

		/// <summary>
		/// Factory.
		/// </summary>
		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : valdaza_formelement.Factory
		{


			/// <summary>
			/// Create.
			/// </summary>
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :  base(name, valdazaTagName, valdazaTagPrefix, tp)
			{

			}

			/// <inheritdoc/>
			public override UbiSerializableObject CreateObject(object parent)
			{
				return new valdaza_date(parent);
			}


			/// <inheritdoc/>
			public override bool IsEditEnabled
			{
				get
				{
					// True reports the date input as editable, unlike the custom container.
					return true;
				}
			}


			/// <inheritdoc/>
			public override bool IsAbstract
			{
				get
				{
					return false;
				}
			}

		}



		/// <summary>
		/// Create.
		/// </summary>
		/// <param name="parent">The parent of this item.</param>
		public valdaza_date(object parent) : base(FACTORY, parent)
		{
		}



		/// <inheritdoc/>
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
		}


		/// <inheritdoc/>
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			return true &&
				base.PropagateOperationToExpression(operation, parameter);
		}


		/// <inheritdoc/>
		public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
		{
			// The name or id is computed from the evaluation context on each render call and is
			// registered before the base render runs.
			ctx.AddValidateElement(GetNameOrId(ctx.EvalContext), UbiValidateElement.FieldTypeEnum.Date);

			return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
		}
	}
}

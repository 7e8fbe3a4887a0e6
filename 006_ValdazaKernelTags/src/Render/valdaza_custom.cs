/*
 * Defines the "custom" render tag under the "valdaza-render" prefix: a sealed render element whose
 * factory creates instances for a given parent and reports the tag as concrete but not editable.
 * It adds no properties of its own, so compiling expressions and propagating operations both just
 * defer to the base render element.
 */
using System;
using System.Windows.Forms;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
	/// <summary>
	/// Conteneur personnalisé pour un panel/un groupe/les rubriques
	/// </summary>
	public sealed class valdaza_custom : ValdazaRenderElement
	{

		/// <summary>
		/// Default factory.
		/// </summary>
		public static Factory FACTORY = new Factory("valdaza_custom", "custom", "valdaza-render", typeof(valdaza_custom));

		/// <summary>
		/// Factory.
		/// </summary>
		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : ValdazaRenderElement.Factory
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
				return new valdaza_custom(parent);
			}


			/// <inheritdoc/>
			public override bool IsEditEnabled
			{
				get
				{
					// Returning false here, unlike the date input's factory, reports this
					// container as not editable.
					return false;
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
		public valdaza_custom(object parent) : base(FACTORY, parent)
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
			// The leading true keeps the chained form that elements with their own expressions
			// extend; on its own the result is just the base result.
			return true &&
				base.PropagateOperationToExpression(operation, parameter);
		}
	}
}

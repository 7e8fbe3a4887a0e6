namespace Valdaza.Kernel.Tags.Render
{
	using System;

	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Expressions;

	using Valdaza.Kernel.Core;
	using Valdaza.Kernel.Core.Render;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.CoreElements;

	using Sage.Shared.Core;


	/// <summary>
	/// Line break tag "br"; adds no attributes of its own, so all behaviour comes from
	/// valdaza_linebreak with only the tag name changed.
	/// </summary>
	public sealed class valdaza_br : valdaza_linebreak
	{
		public valdaza_br(Object parent) 
			: base(FACTORY, parent)
		{
		}

		/// <summary>
		/// Only delegates to the base; there is no expression field here to compile.
		/// </summary>
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
        }
		#region Property Propagation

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
			// Nothing extra to visit, so the base decides whether propagation continues.
			return base.PropagateOperationToExpression(operation, parameter);
		}

		#endregion
		#region Factory

		/// <summary>
		/// Registers the tag under its own name and type while reusing the valdaza_linebreak factory's
		/// property set.
		/// </summary>
		static public Factory FACTORY =
			new Factory("valdaza_br", "br", "valdaza-render", typeof(valdaza_br));

		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : valdaza_linebreak.Factory
		{
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
			}

			#region Generic properties

			/// <summary>
			/// Must return valdaza_br rather than the base type so a parsed "br" tag keeps this
			/// factory.
			/// </summary>
			public override UbiSerializableObject CreateObject(Object parent)
			{
				return new valdaza_br(parent);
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

namespace Valdaza.Kernel.Tags.Render
{
	using System;

	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Expressions;

	using Valdaza.Kernel.Core;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.CoreElements;

	using Sage.Shared.Core;


	/// <summary>
	/// Caption tag with no attributes of its own; the factory marks it as not editable.
	/// </summary>
	public sealed class valdaza_caption : ValdazaRenderElement
	{
		public valdaza_caption(Object parent) 
			: base(FACTORY, parent)
		{
		}

		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			// Only delegates to the base; there is no expression field to compile.
			base.CompileExpression(compileContext);
        }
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
			// No local expressions, so propagation depends only on the base.
			return
				base.PropagateOperationToExpression(operation, parameter);
		}
		#endregion

		#region Factory

		static public Factory FACTORY =
			new Factory("valdaza_caption", "caption", "valdaza-render", typeof(valdaza_caption));

		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : ValdazaRenderElement.Factory
		{
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
			}

			#region Generic properties

			public override UbiSerializableObject CreateObject(Object parent)
			{
				return new valdaza_caption(parent);
			}

			/// <summary>
			/// Unlike the other tags here, caption reports editing as disabled.
			/// </summary>
			public override bool IsEditEnabled
			{
				get { return false; }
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

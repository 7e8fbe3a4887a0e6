/*
 * Defines the menu resource and the factory that creates it. Both the resource type and the
 * sub-resource type report the menu resource string. The compile and propagate overrides only
 * defer to the base class, so a menu carries no expressions of its own.
 */
namespace Valdaza.Kernel.Tags.Menu
{
	using System;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.Resource;
	using Valdera.Kernel.Expressions;
	using Valdera.Kernel.Meta;
	
	public sealed class ValdazaMenu : ValdazaResource
	{
		public override string SubResourceType	=> ValdazaResourceStrings.MENU_RESOURCE;

		public override string ResourceType => ValdazaResourceStrings.MENU_RESOURCE;

		public ValdazaMenu(Object parent) : base(FACTORY, parent) {}

		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
		}

		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			return base.PropagateOperationToExpression(operation, parameter);
		}

		/// <summary>
		/// Creates a ValdazaMenu under the given parent and marks the type as editable and
		/// concrete.
		/// </summary>
		public new class Factory : ValdazaResource.Factory
		{
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp) { }
			public override UbiSerializableObject CreateObject(Object parent)
			{
				return new ValdazaMenu(parent);
			}

			public override bool IsEditEnabled => true;

			public override bool IsAbstract => false;
		}

		/// <summary>
		/// Tag name "menu" with prefix "valdaza-menu".
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaMenu", "menu", "valdaza-menu", typeof(ValdazaMenu));
	}

}

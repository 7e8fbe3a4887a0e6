/*
 * Concrete layout element that, after its base compile, registers itself as the layout description
 * of its parent layout's BaseLayout. Its factory adds no properties beyond the inherited ones and
 * creates real instances.
 */
using System;
using System.ComponentModel;
using Sage.Shared.Core;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Tags.LayoutV2 {
	public sealed class ValdazaLayoutDescription : ValdazaLayoutDesc {

		/// <summary>
		/// The public constructor passes this to the base, so every instance shares this one
		/// factory.
		/// </summary>
		public static ValdazaLayoutDescription.Factory FACTORY = new ValdazaLayoutDescription.Factory("ValdazaLayoutDescription", "layoutDescription", "valdaza-layout", typeof(ValdazaLayoutDescription));

		[GlobalizedObject(typeof(ValdazaLayoutStringsBase))]
		public new class Factory : ValdazaLayoutDesc.Factory {

			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :
				base(name, valdazaTagName, valdazaTagPrefix, tp) {
			}

			/// <summary>
			/// Unlike the abstract base factory, builds an instance for the given parent.
			/// </summary>
			public override UbiSerializableObject CreateObject(object parent) {
				return new ValdazaLayoutDescription(parent);
			}

			public override bool IsEditEnabled { get { return false; } }
			/// <summary>
			/// Overrides the abstract flag set by the base factory, matching CreateObject above.
			/// </summary>
			public override bool IsAbstract { get { return false; } }
		}

		/// <summary>
		/// Base compile runs first so this element is fully compiled before the parent layout
		/// refers to it. The cast requires the parent to be an ValdazaLayout, and compiling another
		/// description replaces the earlier one.
		/// </summary>
		public override void CompileI(ProgCompileContext compileContext, bool ignoreChild) {
			base.CompileI(compileContext, ignoreChild);

			((ValdazaLayout)Parent).BaseLayout.LayoutDesc = this;
		}

		/// <summary>
		/// Returns the same layout resource value the base already reports.
		/// </summary>
		public override String ResourceType {
			get { return ValdazaResourceStrings.LAYOUT_RESOURCE; }
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public override bool IsElementEditable { get { return true; } }

		/// <summary>
		/// Always uses the shared FACTORY, so only the parent has to be supplied.
		/// </summary>
		public ValdazaLayoutDescription(object parent)
			:
			base(FACTORY, parent) {
		}

		// property initialization
		protected override void CompileExpression(ProgCompileContext compileContext) {

			base.CompileExpression(compileContext);
		}
		
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
			return base.PropagateOperationToExpression(operation, parameter);
		}
	}
}

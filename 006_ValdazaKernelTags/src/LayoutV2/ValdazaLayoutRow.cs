/*
 * Concrete layout row. Hit-testing uses the inherited child walk. Renumber records the row index
 * on the row and hands consecutive column numbers to its children. The factory adds align and
 * vertical-align enum properties and a string height to the inherited layout properties.
 */
using System;
using System.Collections;
using Sage.Shared.Core;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdera.Kernel.Meta;
using Valdera.Desktop.Design;
using System.ComponentModel;

namespace Valdaza.Kernel.Tags.LayoutV2 {
	public sealed class ValdazaLayoutRow : ValdazaLayoutDesc {

		/// <summary>
		/// Adds no logic of its own: children are walked by the base loop, which stops at the first
		/// exact match.
		/// </summary>
		public override ValdazaLayoutDesc.HitResult HitTestPoint(int mx, int my, int borderLevel, int levelAct, int mode, ValdazaLayoutDesc.HitResult result) {

			return base.HitTestPoint(mx, my, borderLevel, levelAct, mode, result);
		}

		/// <summary>
		/// The row stores only the row index. Each child gets the same row with a column that
		/// increases by one per child. Starting at column 0, three cells get columns 0, 1 and 2. A
		/// child that is not an ValdazaLayoutDesc makes the cast throw.
		/// </summary>
		public override void Renumber(int rowIndex, int colIndex) {
			// Becomes the row's ChildIndex. The column argument is not kept on the row itself.
			_childIndex = rowIndex;

			IEnumerator childE = GetChildrenEnumerator();
			while (childE.MoveNext()) {
				((ValdazaLayoutDesc)childE.Current).Renumber(rowIndex, colIndex);

				// Incremented after every child, so column numbers follow child order. A child
				// whose Renumber does nothing, as in the base class, still uses up a column
				// number.
				colIndex++;
			}
		}

		public static ValdazaLayoutRow.Factory FACTORY = new ValdazaLayoutRow.Factory("ValdazaLayoutRow", "layoutRow", "valdaza-layout", typeof(ValdazaLayoutRow));

		[GlobalizedObject(typeof(ValdazaLayoutStringsBase))]
		public new class Factory : ValdazaLayoutDesc.Factory {	
		    // property definitions
		    public readonly UbiValdazaProperty AlignProperty;
		    public readonly UbiValdazaProperty VAlignProperty;
		    public readonly UbiValdazaProperty HeightProperty;
		
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :
				base(name, valdazaTagName, valdazaTagPrefix, tp) {
			    // Align and VAlign take enum domains and Height the string domain, so the height
			    // text is not parsed here.
			    AlignProperty = new UbiValdazaProperty(this, "align", "align", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaAlignEnum), true));
			    VAlignProperty = new UbiValdazaProperty(this, "vAlign", "valign", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaVAlignEnum), true));
			    HeightProperty = new UbiValdazaProperty(this, "height", "height", UbiString.DefaultDomain);
			}

			public override UbiSerializableObject CreateObject(object parent) {
				return new ValdazaLayoutRow(parent);
			}

			public override bool IsEditEnabled { get { return false; } }
			public override bool IsAbstract { get { return false; } }
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public override bool IsElementEditable { get { return true; } }

		public ValdazaLayoutRow(object parent)
			:
			base(FACTORY, parent) {
		}
		
		// property definion
		[Category("Format")]
		public ValdazaAlignEnum? Align { get; set; }
		/// <summary>
		/// Nullable getters, so null means the alignment was never set.
		/// </summary>
		public ValdazaAlignEnum? GetAlign( ) {
			return Align;
		}
    
		[Category("Format")]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public ValdazaVAlignEnum? VAlign { get; set; }
		public ValdazaVAlignEnum? GetVAlign( ) {
			return VAlign;
		}
    
		/// <summary>
		/// Height is kept as free text under the TableSize category.
		/// </summary>
		[Category("TableSize")]
		public String Height { get; set; }
		public String GetHeight( ) {
			return Height;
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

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
	/// <summary>
	/// Named parameter of a layout. It derives from ValdazaElement, not ValdazaLayoutDesc, so it is skipped
	/// by hit-testing and renumbering.
	/// </summary>
	public sealed class ValdazaLayoutParam : ValdazaElement {

		public static ValdazaLayoutParam.Factory FACTORY = new ValdazaLayoutParam.Factory("ValdazaLayoutParam", "layoutParam", "valdaza-layout", typeof(ValdazaLayoutParam));

		[GlobalizedObject(typeof(ValdazaLayoutStringsBase))]
		public new class Factory : ValdazaElement.Factory {	
		    // property definitions
		    public readonly UbiValdazaProperty ParamNameProperty;
		    public readonly UbiValdazaProperty ParamValueProperty;
		
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :
				base(name, valdazaTagName, valdazaTagPrefix, tp) {
			    // Name and value are plain strings, serialized under the same attribute names.
			    ParamNameProperty = new UbiValdazaProperty(this, "paramName", "paramName", UbiString.DefaultDomain);
			    ParamValueProperty = new UbiValdazaProperty(this, "paramValue", "paramValue", UbiString.DefaultDomain);
			}

			public override UbiSerializableObject CreateObject(object parent) {
				return new ValdazaLayoutParam(parent);
			}

			public override bool IsEditEnabled { get { return false; } }
			public override bool IsAbstract { get { return false; } }
		}

		/// <summary>
		/// After the base compile, the pair is handed to the parent layout. The parent must be an
		/// ValdazaLayout or the cast throws. The name goes through GetStringValue with a null default,
		/// while the value is passed as stored.
		/// </summary>
		public override void CompileI(ProgCompileContext compileContext, bool ignoreChild) {
			base.CompileI(compileContext, ignoreChild);

			((ValdazaLayout)Parent).BaseLayout.AddParameters(ValdazaElement.GetStringValue(ParamName, null), ParamValue);
		}

		public override String ResourceType {
			get { return ValdazaResourceStrings.LAYOUT_RESOURCE; }
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public override bool IsElementEditable { get { return true; } }

		public ValdazaLayoutParam(object parent)
			:
			base(FACTORY, parent) {
		}

		// property definion
		[Category("Layout")]
		public String ParamName { get; set; }
		public String GetParamName() {
			return ParamName;
		}
    
		[Category("Layout")]
		public String ParamValue { get; set; }
		public String GetParamValue() {
			return ParamValue;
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

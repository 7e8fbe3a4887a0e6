/*
 * Concrete layout header element holding three strings, hrefType, href and media, stored exactly
 * as given. Its factory adds these three definitions to the inherited style and background ones
 * and creates instances for a parent. Compiling adds nothing beyond the base steps.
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

namespace Valdaza.Kernel.Tags.LayoutV2 {
	public sealed class ValdazaLayoutHeader : ValdazaLayoutDesc {

		/// <summary>
		/// Shared by every header through the public constructor.
		/// </summary>
		public static ValdazaLayoutHeader.Factory FACTORY = new ValdazaLayoutHeader.Factory("ValdazaLayoutHeader", "layoutHeader", "valdaza-layout", typeof(ValdazaLayoutHeader));

		[GlobalizedObject(typeof(ValdazaLayoutStringsBase))]
		public new class Factory : ValdazaLayoutDesc.Factory {	
		    // property definitions
		    public readonly UbiValdazaProperty HrefTypeProperty;
		    public readonly UbiValdazaProperty HrefProperty;
		    public readonly UbiValdazaProperty MediaProperty;
		
			/// <summary>
			/// The base constructor defines the common layout properties first, then the three
			/// string properties are added here.
			/// </summary>
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :
				base(name, valdazaTagName, valdazaTagPrefix, tp) {
			    HrefTypeProperty = new UbiValdazaProperty(this, "hrefType", "hrefType", UbiString.DefaultDomain);
			    HrefProperty = new UbiValdazaProperty(this, "href", "href", UbiString.DefaultDomain);
			    MediaProperty = new UbiValdazaProperty(this, "media", "media", UbiString.DefaultDomain);
			}

			/// <summary>
			/// Builds a header for the given parent. IsAbstract below is false, so unlike the base
			/// factory this one creates objects.
			/// </summary>
			public override UbiSerializableObject CreateObject(object parent) {
				return new ValdazaLayoutHeader(parent);
			}

			public override bool IsEditEnabled { get { return false; } }
			public override bool IsAbstract { get { return false; } }
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public override bool IsElementEditable { get { return true; } }

		public ValdazaLayoutHeader(object parent)
			:
			base(FACTORY, parent) {
		}

		// property definion
		public String HrefType { get; set; }
		/// <summary>
		/// The Get methods return the stored strings unchanged, null if never set.
		/// </summary>
		public String GetHrefType() {
			return HrefType;
		}
    
		public String Href { get; set; }
		public String GetHref() {
			return Href;
		}
    
		public String Media { get; set; }
		public String GetMedia() {
			return Media;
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

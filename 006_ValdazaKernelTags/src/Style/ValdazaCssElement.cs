/*
 * Defines a CSS element tag. Its factory declares a single string property named "style" and
 * creates instances of the element. The element reports the style resource type and hands back its
 * Style text through a plain getter that needs no evaluation context. Compilation and operation
 * propagation add nothing beyond what the element base already does.
 */
using System;
using System.ComponentModel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Http;

using Valdera.Desktop.Design;

using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;

using Valdaza.Kernel.Tags.Script;

namespace Valdaza.Kernel.Tags.Style 
{
	/// <summary>
	/// The "ValdazaStyle:cssElement" domain, named after its factory's tag; it derives from the element
	/// base rather than the resource base.
	/// </summary>
	[Domain("ValdazaStyle:cssElement", "cssElement", BaseDomain="ValdazaElement")]	
	[Serializable()]
	public sealed class ValdazaCssElement : ValdazaElement {
		/// <summary>
		/// The factory builds its own property descriptor in its constructor. The static FACTORY
		/// below is the instance that every element built through the public constructor is bound
		/// to.
		/// </summary>
		public class Factory : ValdazaElement.Factory {
			public readonly UbiValdazaProperty StyleProperty;
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp) {
					// The property is created with the factory as its owner, the attribute name
					// "style" and the default string domain.
					StyleProperty = new UbiValdazaProperty(this, "style", "style", UbiString.DefaultDomain);
				}

			/// <summary>
			/// Returns a new element for the given parent, which is passed unchanged to the
			/// constructor.
			/// </summary>
			public override UbiSerializableObject CreateObject(Object parent){
				return new ValdazaCssElement(parent);
			}
			
			#region Properties and methods
			/// <summary>
			/// Editing is turned off for this tag, but the type stays concrete, so CreateObject is
			/// expected to be called.
			/// </summary>
			public override bool IsEditEnabled {	get { return false;}}
			public override bool IsAbstract {get {return false;}}
			#endregion
		}
	
		/// <summary>
		/// Tag name "cssElement" under the "valdaza-style" prefix; this file does not alias it.
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaCssElement", "cssElement", "valdaza-style", typeof(ValdazaCssElement));

		/// <summary>
		/// Reports the same style resource type string that the style container resource uses when
		/// it looks up styles by name.
		/// </summary>
		public override String ResourceType { get { return ValdazaResourceStrings.STYLE_RESOURCE; } }

		#region ValdazaStyle protocol
		/// <summary>
		/// Always binds the static FACTORY as this element's factory.
		/// </summary>
		public ValdazaCssElement(object parent)
		: base(FACTORY, parent) {
		}
		#endregion
		
		#region Edit
		[Category("Style")]
		public string	Style { get; set; }
		#endregion
		
		/// <summary>
		/// Returns the raw Style text as it was set, with no evaluation; it is null if Style was
		/// never assigned.
		/// </summary>
		public string GetStyle() {
			return this.Style;
		}
		
    	#region CompileExpression
		/// <summary>
		/// Only defers to the base, so the Style text is never compiled as an expression.
		/// </summary>
		protected override void  CompileExpression(ProgCompileContext compileContext){
			base.CompileExpression(compileContext);
		}
		#endregion
		
		#region Operation Cycle
		/// <summary>
		/// Adds no expressions of its own to the operation walk.
		/// </summary>
		public override bool PropagateOperationToExpression (UbiOperation operation, UbiOperationParameter parameter) {
			return    base.PropagateOperationToExpression(operation, parameter);
		}
		#endregion 
		
	}
}

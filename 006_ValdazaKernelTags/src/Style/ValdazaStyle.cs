/*
 * Defines the style resource tag, a concrete resource whose factory creates ValdazaStyle instances
 * under the "style" tag with the "valdaza-style" prefix. It reports the style resource type and
 * marks itself as a theme object that production may overload. It also reports its resource as
 * editable, while its factory reports IsEditEnabled as false. Compilation and operation
 * propagation fall through to the resource base unchanged.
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
	/// The base domain here is the resource domain, whereas the CSS element tag sits under the
	/// element domain.
	/// </summary>
	[Domain("ValdazaStyle:style", "style", BaseDomain="ValdazaResource")]	
	[Serializable()]
	public sealed class ValdazaStyle : ValdazaResource {
		public class Factory : ValdazaResource.Factory {
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp) {}

			public override UbiSerializableObject CreateObject(Object parent){
				return new ValdazaStyle(parent);
			}
			
			#region Properties and methods
			public override bool IsEditEnabled {	get { return false;}}
			public override bool IsAbstract {get {return false;}}
			#endregion
		}
	
		/// <summary>
		/// The constructor binds this factory. The style container resource casts each style-type
		/// lookup result to this class, so resources registered under the style type need to be
		/// created by it.
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaStyle", "style", "valdaza-style", typeof(ValdazaStyle));

		public override string ResourceType {get { return ValdazaResourceStrings.STYLE_RESOURCE; }}
		
		/// <summary>
		/// Hidden from the property grid and shown read-only there; the value is fixed at true.
		/// </summary>
		[ReadOnly(true)][Browsable(false)]
		public override bool IsResourceEditable { get { return true;}}
		
		/// <summary>
		/// Both flags are hard-wired to true for every style resource.
		/// </summary>
		public override bool IsThemeObject() { return true;}
		public override bool IsProductionOverloadable() { return true;}


		public ValdazaStyle(object parent)
		: base(FACTORY, parent) {}

		#region CompileExpression
		protected override void  CompileExpression(ProgCompileContext compileContext){
			base.CompileExpression(compileContext);
		}
		#endregion
		#region Operation Cycle
		public override bool PropagateOperationToExpression (UbiOperation operation, UbiOperationParameter parameter) {
			return    base.PropagateOperationToExpression(operation, parameter)
				   ;
		}
		#endregion 

	}
	
}

/*
 * Defines the tab column tag as a concrete, editable resource whose factory creates
 * ValdazaTabPageCol instances under the "col" tag with the "valdaza-tab" prefix. Compilation and
 * operation propagation go straight to the resource base, since there are no expressions of its
 * own to handle.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Http;

using Valdera.Desktop.Design;

using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Tags.Tab
{
	/// <summary>
	/// Column tag of the tab set, aliased as "valdaza-tab:col"; it adds no properties of its own to the
	/// resource base.
	/// </summary>
	[Domain("ValdazaTab:col", "col", BaseDomain="ValdazaResource")]	
	[Serializable()]
	public sealed class ValdazaTabPageCol : ValdazaResource {
		public class Factory : ValdazaResource.Factory {
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp) {}

			public override UbiSerializableObject CreateObject(Object parent){
				return new ValdazaTabPageCol(parent);
			}
			
			#region Properties and methods
			/// <summary>
			/// Unlike the style tags, this tag has editing switched on.
			/// </summary>
			public override bool IsEditEnabled {	get { return true;}}
			public override bool IsAbstract {get {return false;}}
			#endregion
		}
	
		/// <summary>
		/// It shares the name "ValdazaTab" with the page factory, so the tag name "col" is what
		/// distinguishes the two.
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaTab", "col", "valdaza-tab", typeof(ValdazaTabPageCol));
		
		public ValdazaTabPageCol(object parent)
		: base(FACTORY, parent) {
		}
		
		
    	#region CompileExpression
		/// <summary>
		/// There are no expressions of its own to compile, so the base does all the work.
		/// </summary>
		protected override void  CompileExpression(ProgCompileContext compileContext){
			base.CompileExpression(compileContext);
		}
		#endregion
		
		#region Operation Cycle
		/// <summary>
		/// Operations reach only what the resource base exposes.
		/// </summary>
		public override bool PropagateOperationToExpression (UbiOperation operation, UbiOperationParameter parameter) {
			return    base.PropagateOperationToExpression(operation, parameter);
		}
		#endregion 
		
	}
}

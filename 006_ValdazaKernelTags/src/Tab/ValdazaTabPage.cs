/*
 * Defines the tab page tag, a render action element with a label, a sub-page name and a default
 * flag. The factory declares all three properties, with the label in expression mode. The element
 * keeps the label as a parsed object, compiles it together with the element and evaluates it to a
 * string on request. The default flag is stored untyped and unboxed to a boolean, with null
 * meaning false, and the label expression takes part in the operation walk.
 */
using System;
using System.ComponentModel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Http;

using Valdera.Desktop.Design;

using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Tags.Tab
{
	/// <summary>
	/// Registered under the "valdaza-tab:page" alias by the tab package; the domain base ties it to the
	/// render action element hierarchy.
	/// </summary>
	[Domain("ValdazaTab:page", "page", BaseDomain="ValdazaRenderAction")]	
	[Serializable()]
	public sealed class ValdazaTabPage : ValdazaRenderActionElement {
		public class Factory : ValdazaRenderActionElement.Factory {
			public readonly UbiValdazaProperty LabelProperty;
			public readonly UbiValdazaProperty SubPageProperty;
			public readonly UbiValdazaProperty IsDefaultProperty;
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
			: base(name, valdazaTagName, valdazaTagPrefix, tp) {
				// Only the label is declared in expression mode; the sub-page and default flag are
				// plain string and boolean properties.
				LabelProperty = new UbiValdazaProperty(this, "label", "label", UbiString.DefaultDomain, ValdazaExpressionModeEnum.XExpression);
				SubPageProperty = new UbiValdazaProperty(this, "subPage", "subPage", UbiString.DefaultDomain);
				IsDefaultProperty = new UbiValdazaProperty(this, "isDefault", "isDefault", UbiBoolean.DefaultDomain);
			}

			public override UbiSerializableObject CreateObject(Object parent){
				return new ValdazaTabPage(parent);
			}
			
			#region Properties and methods
			public override bool IsEditEnabled {	get { return true;}}
			public override bool IsAbstract {get {return false;}}
			#endregion
		}
	
		/// <summary>
		/// The factory name "ValdazaTab" is shared with the column factory; the tag names "page"
		/// and "col" tell the two apart.
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaTab", "page", "valdaza-tab", typeof(ValdazaTabPage));
		
		public ValdazaTabPage(object parent)
		: base(FACTORY, parent) {
		}
		
		
		/// <summary>
		/// Holds the label in parsed form: it is set from text through Parse, replaced by its
		/// compiled form in CompileExpression and evaluated by GetLabel.
		/// </summary>
		private object _label;
		#region getters setters
		[Category("BaseParameter")]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public string Label {
			// Reads go through Format and writes through Parse, so the field never holds the raw
			// text typed in.
			get { return Format(_label); }
			set { _label = ValdazaElement.Parse(value); }
		}
		public string GetLabel(ProgEvalContext evalCtx) {
			// Needs the evaluation context because the label may be an expression rather than
			// fixed text.
			return GetStringValue(_label, evalCtx);
		}

    	[Category("BaseParameter")]
		public string	SubPage { get; set; }
		public string GetSubPage() { return SubPage; }
    	
		[Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public object	IsDefault { get; set; }
		public bool GetIsDefault() { 
			// A null value, meaning the flag was never set, counts as false before
			// UbiBoolean.Unbox is reached.
			if (IsDefault == null ) return false;
			return UbiBoolean.Unbox(IsDefault); 
		}
    	#endregion
    	
    	#region CompileExpression
		protected override void  CompileExpression(ProgCompileContext compileContext){
			base.CompileExpression(compileContext);
			// Replaces the parsed label with its compiled result, so both GetLabel and the
			// operation walk see the compiled form.
			_label = Compile("ValdazaTabPage@label", _label, compileContext);
		}
		#endregion
		#region Operation Cycle
		/// <summary>
		/// The chain stops at the first false: if the base returns false, the operation is never
		/// applied to the label expression.
		/// </summary>
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter){
			return    true
				   && base.PropagateOperationToExpression(operation, parameter)
				   && operation.ApplyTo(GetExpression(_label), parameter)
				   ;
		}
		#endregion  
	}
}

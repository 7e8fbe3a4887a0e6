/*
 * Defines the "panel" render tag: a render container whose only added setting is a Title that may
 * be an expression. The title text is parsed into _title when set, compiled in CompileExpression
 * after the base expressions, and evaluated by GetTitle against a ProgEvalContext.
 * PropagateOperationToExpression visits the title expression after the base class's expressions.
 * The nested Factory registers the tag as "panel" under "valdaza-render" and declares the title
 * property in PropExpression mode.
 */
using Sage.Shared.Core;

using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tags.Render
{
	#region valdaza_panel	
	public sealed class valdaza_panel : ValdazaRenderContainerElement
	{
        public valdaza_panel(object parent) : base(FACTORY as ValdazaRenderContainerElement.Factory, parent) 
        {
        }

        /// <summary>
        /// Holds the parsed form of Title, which CompileExpression replaces with the compiled form.
        /// The Title getter formats it back into text.
        /// </summary>
        object _title;

		#region Title
		public string Title
		{
			get { return base.Format(_title); }
			set { _title = ValdazaElement.Parse(value); }
		}
		/// <summary>
		/// Evaluates the compiled title in the given context. The Title getter only gives back the
		/// formatted source text.
		/// </summary>
		public string GetTitle(ProgEvalContext evalCtx) { return ValdazaElement.GetStringValue(_title, evalCtx); }
		#endregion
		
		#region overrides
		// compiler
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
			// The title expression is compiled after the base expressions. The "valdaza_panel@title"
			// label identifies its source.
			this._title = ValdazaElement.Compile("valdaza_panel@title",this._title, compileContext);
		}
		// operation propagation
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
			// This short-circuits: if the base propagation returns false, the operation is not
			// applied to the title expression.
			return
				true
				&& base.PropagateOperationToExpression(operation, parameter)
				&& operation.ApplyTo(ValdazaElement.GetExpression(this._title), parameter)
				;
		}
        #endregion
		
		#region meta
		/// <summary>
		/// Registers the tag as "panel" under the "valdaza-render" prefix. CreateObject builds
		/// instances from it.
		/// </summary>
		public static new Factory FACTORY = new Factory("valdaza_panel","panel","valdaza-render",typeof(valdaza_panel));
		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : ValdazaRenderContainerElement.Factory
		{
			// parameters
			public readonly UbiValdazaProperty TitleProperty;
			// constructor
        	public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// PropExpression mode lets the title attribute carry an expression, which is why
				// _title goes through Parse and Compile.
				this.TitleProperty = new UbiValdazaProperty(this, "title", "title", UbiString.DefaultDomain, ValdazaExpressionModeEnum.PropExpression);			
			}
            // create an instance of object for this factory
            public override UbiSerializableObject CreateObject(object parent) { return new valdaza_panel(parent); }
            // Use this factory in Valdaza editor
            public override bool IsEditEnabled { get { return true; } }
            // Is available
            public override bool IsAbstract { get { return false; } }
		}
		#endregion
	}
	#endregion	
}

/*
 * Stores the action settings of an abstract render element and turns them into runtime values.
 * Twelve string settings are kept in private Object fields: each setter stores what
 * ValdazaElement.Parse returns, each getter turns it back into text with Format, and each
 * Get…(evalCtx) method evaluates it against an evaluation context. CompileExpression replaces
 * every such field with its compiled form, and PropagateOperationToExpression passes an operation
 * through them in a fixed order. Mode, boolean and page settings are plain auto-properties whose
 * Get… methods fill in defaults when they are unset. The nested Factory declares one property
 * descriptor per setting and refuses to create instances.
 */
#pragma warning disable 1591



namespace Valdaza.Kernel.Core.CoreElements {
	using System;
	using Valdaza.Kernel.Core.CoreInterface;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.CoreEnums;
	using Valdaza.Kernel.Core.Render;
	
	using Sage.Shared.Core;
	using Valdaza.Kernel.Core;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Expressions;
	using Valdera.Kernel.Meta;
	using Valdera.Desktop.Design;
	using Valdera.Kernel.Domains;
    
	
	
	/// <summary>
	/// Abstract base for elements that act as a ValdazaActionSource; concrete subclasses supply
	/// rendering and may override GetDefaultAjaxTarget.
	/// </summary>
	public abstract class ValdazaRenderActionElement : ValdazaRenderElement, ValdazaActionSource 
	{
		
		/// <summary>
		/// Each expression-backed field starts as the value returned by ValdazaElement.Parse and,
		/// after CompileExpression, holds the value returned by ValdazaElement.Compile, which is
		/// why the fields are typed Object rather than String.
		/// </summary>
		private Object _destination;
		
		private Object _onClick;
		
		private Object _action;
		
		private Object _actionScript;
		
		private Object _confirmAlert;
		
		private Object _target;
		
		private Object _onChangeAction;
		
		private Object _actionCondition;
		
		private Object _designTimeAction;
		
		private Object _ajaxTarget;
		
		private Object _onDropAction;
		
		private Object _dropTarget;
		
		/// <summary>
		/// Adds no state of its own; factory and parent go straight to ValdazaRenderElement.
		/// </summary>
		public ValdazaRenderActionElement(Factory factory, Object parent)
			: base(factory, parent) {
		}
		
		
		
		/// <summary>
		/// Every expression-backed property follows this pattern: the setter stores the Parse
		/// result and the getter formats the stored value, so the property shows the editable text
		/// while the field keeps the parsed form.
		/// </summary>
		[System.ComponentModel.Category("Scripting")]
		public String Destination {
			get {
				return (String) Format(this._destination);
			}
			set {
				this._destination = ValdazaElement.Parse(value);
			}
		}
		
		/// <summary>
		/// Evaluates the stored destination in the given context through GetStringValue; the
		/// matching Get methods below for the other string fields work the same way.
		/// </summary>
		public String GetDestination(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._destination, evalCtx);
		}
		
		[System.ComponentModel.Category("Scripting")]
		public String OnClick {
			get {
				return (String) Format(this._onClick);
			}
			set {
				this._onClick = ValdazaElement.Parse(value);
			}
		}
		
		public String GetOnClick(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._onClick, evalCtx);
		}
		
		[System.ComponentModel.Category("Scripting")]
		public String Action {
			get {
				return (String) Format(this._action);
			}
			set {
				this._action = ValdazaElement.Parse(value);
			}
		}
		
		public String GetAction(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._action, evalCtx);
		}
		
		[System.ComponentModel.Category("Scripting")]
		public String ActionScript {
			get {
				return (String) Format(this._actionScript);
			}
			set {
				this._actionScript = ValdazaElement.Parse(value);
			}
		}
		
		public String GetActionScript(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._actionScript, evalCtx);
		}
		
		[System.ComponentModel.Category("Scripting")]
		public String ConfirmAlert {
			get {
				return (String) Format(this._confirmAlert);
			}
			set {
				this._confirmAlert = ValdazaElement.Parse(value);
			}
		}
		
		public String GetConfirmAlert(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._confirmAlert, evalCtx);
		}
		
		[System.ComponentModel.Category("Scripting")]
		[System.ComponentModel.TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public Nullable<ValdazaActionModeEnum> ActionMode {
			get;
			set;
		}

		public Nullable<ValdazaActionModeEnum> GetActionMode() {
			return (Nullable<ValdazaActionModeEnum> ) this.ActionMode;
		}
		
		[System.ComponentModel.Category("Scripting")]
		[System.ComponentModel.TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public Nullable<ValdazaIndexModeEnum> IndexMode {
			get;
			set;
		}

		/// <summary>
		/// An unset IndexMode is reported as RENDERING_INDEX, so callers of GetIndexMode never
		/// receive null even though the property itself may be null.
		/// </summary>
		public Nullable<ValdazaIndexModeEnum> GetIndexMode() {
			if ( !this.IndexMode.HasValue ) return (Nullable<ValdazaIndexModeEnum> ) ValdazaIndexModeEnum.RENDERING_INDEX;
			return (Nullable<ValdazaIndexModeEnum> ) this.IndexMode;
		}
		
		[System.ComponentModel.Category("Scripting")]
		public String Target {
			get {
				return (String) Format(this._target);
			}
			set {
				this._target = ValdazaElement.Parse(value);
			}
		}
		
		public String GetTarget(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._target, evalCtx);
		}
		
		[System.ComponentModel.Category("Scripting")]
		public String OnChangeAction {
			get {
				return (String) Format(this._onChangeAction);
			}
			set {
				this._onChangeAction = ValdazaElement.Parse(value);
			}
		}
		
		public String GetOnChangeAction(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._onChangeAction, evalCtx);
		}
		
		[System.ComponentModel.Category("Scripting")]
		[System.ComponentModel.TypeConverter(typeof(Valdera.Desktop.Design.UbiBooleanConverter))]
		public String ActionCondition {
			get {
				return (String) Format(this._actionCondition);
			}
			set {
				this._actionCondition = ValdazaElement.Parse(value);
			}
		}
		
		/// <summary>
		/// The null check on the field makes an element with no condition count as enabled,
		/// returning true without evaluating anything; a set condition is evaluated and unboxed to
		/// Boolean.
		/// </summary>
		public Boolean GetActionCondition(ProgEvalContext evalCtx) {
			if ( this._actionCondition == null ) return true;
			return (Boolean) ValdazaElement.GetBooleanValue(this._actionCondition, evalCtx);
		}
		
		[System.ComponentModel.Category("Scripting")]
		public String DesignTimeAction {
			get {
				return (String) Format(this._designTimeAction);
			}
			set {
				this._designTimeAction = ValdazaElement.Parse(value);
			}
		}
		
		public String GetDesignTimeAction(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._designTimeAction, evalCtx);
		}
		
		[System.ComponentModel.Category("Scripting")]
		[System.ComponentModel.TypeConverter(typeof(Valdera.Desktop.Design.UbiBooleanConverter))]
		public Object IsAsync {
			get;
			set;
		}

		/// <summary>
		/// Unset means false; any other value is passed to UbiBoolean.Unbox.
		/// </summary>
		public Boolean GetIsAsync() {
			if ( this.IsAsync == null ) return false;
			return UbiBoolean.Unbox(this.IsAsync);
		}
		
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("Scripting")]
		[System.ComponentModel.TypeConverter(typeof(Valdera.Desktop.Design.UbiBooleanConverter))]
		public Object SimplifyUrl {
			get;
			set;
		}

		/// <summary>
		/// Unlike the other boolean getters here, an unset SimplifyUrl defaults to true.
		/// </summary>
		public Boolean GetSimplifyUrl() {
			if ( this.SimplifyUrl == null ) return true;
			return UbiBoolean.Unbox(this.SimplifyUrl);
		}
		
		[System.ComponentModel.Category("Scripting")]
		public String AsyncPage {
			get;
			set;
		}

		/// <summary>
		/// Only null falls back to "UbiWaitPage"; an empty string is returned unchanged.
		/// </summary>
		public String GetAsyncPage() {
			if ( this.AsyncPage == null ) return (String) "UbiWaitPage";
			return (String) this.AsyncPage;
		}
		
		[System.ComponentModel.Browsable(false)]
		public String AjaxTarget {
			get {
				return (String) Format(this._ajaxTarget);
			}
			set {
				this._ajaxTarget = ValdazaElement.Parse(value);
			}
		}
		
		public String GetAjaxTarget(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._ajaxTarget, evalCtx);
		}
		
		[System.ComponentModel.Browsable(false)]
		public String AjaxAction {
			get;
			set;
		}

		/// <summary>
		/// No default is applied, so the result is null when AjaxAction was never set.
		/// </summary>
		public String GetAjaxAction() {
			return (String) this.AjaxAction;
		}
		
		[System.ComponentModel.Browsable(false)]
		public Object UseSecurityProvider {
			get;
			set;
		}

		/// <summary>
		/// Unset means false, so the security provider is used only when the property is set to a
		/// true value.
		/// </summary>
		public Boolean GetUseSecurityProvider() {
			if ( this.UseSecurityProvider == null ) return false;
			return UbiBoolean.Unbox(this.UseSecurityProvider);
		}
		
		public Object RegisterDrag {
			get;
			set;
		}

		/// <summary>
		/// Unset means false; a set value is unboxed the same way as IsAsync.
		/// </summary>
		public Boolean GetRegisterDrag() {
			if ( this.RegisterDrag == null ) return false;
			return UbiBoolean.Unbox(this.RegisterDrag);
		}
		
		public String OnDropAction {
			get {
				return (String) Format(this._onDropAction);
			}
			set {
				this._onDropAction = ValdazaElement.Parse(value);
			}
		}
		
		public String GetOnDropAction(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._onDropAction, evalCtx);
		}
		
		public String DropTarget {
			get {
				return (String) Format(this._dropTarget);
			}
			set {
				this._dropTarget = ValdazaElement.Parse(value);
			}
		}
		
		public String GetDropTarget(ProgEvalContext evalCtx) {
			return (String) ValdazaElement.GetStringValue(this._dropTarget, evalCtx);
		}
		
		/// <summary>
		/// Runs the base compilation first, then compiles each expression field in place; each call
		/// is keyed by the class name plus the field name, such as
		/// "ValdazaRenderActionElement@target". A new expression field must be added here, in
		/// PropagateOperationToExpression and in the Factory, or it stays in its parsed form and is
		/// skipped by operations.
		/// </summary>
		protected override void CompileExpression(ProgCompileContext compileContext) {
			base.CompileExpression(compileContext);
			this._destination = ValdazaElement.Compile("ValdazaRenderActionElement@destination", this._destination, compileContext);
			this._onClick = ValdazaElement.Compile("ValdazaRenderActionElement@onClick", this._onClick, compileContext);
			this._action = ValdazaElement.Compile("ValdazaRenderActionElement@action", this._action, compileContext);
			this._actionScript = ValdazaElement.Compile("ValdazaRenderActionElement@actionScript", this._actionScript, compileContext);
			this._confirmAlert = ValdazaElement.Compile("ValdazaRenderActionElement@confirmAlert", this._confirmAlert, compileContext);
			this._target = ValdazaElement.Compile("ValdazaRenderActionElement@target", this._target, compileContext);
			this._onChangeAction = ValdazaElement.Compile("ValdazaRenderActionElement@onChangeAction", this._onChangeAction, compileContext);
			this._actionCondition = ValdazaElement.Compile("ValdazaRenderActionElement@actionCondition", this._actionCondition, compileContext);
			this._designTimeAction = ValdazaElement.Compile("ValdazaRenderActionElement@designTimeAction", this._designTimeAction, compileContext);
			this._ajaxTarget = ValdazaElement.Compile("ValdazaRenderActionElement@ajaxTarget", this._ajaxTarget, compileContext);
			this._onDropAction = ValdazaElement.Compile("ValdazaRenderActionElement@onDropAction", this._onDropAction, compileContext);
			this._dropTarget = ValdazaElement.Compile("ValdazaRenderActionElement@dropTarget", this._dropTarget, compileContext);
		}

		/// <summary>
		/// The chain short-circuits: the base call runs first, and the first ApplyTo that returns
		/// false stops the walk, so later fields are not visited and the method returns false. The
		/// leading true does not change the result.
		/// </summary>
		public override Boolean PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
			return true && 
				base.PropagateOperationToExpression(operation, parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._destination), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._onClick), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._action), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._actionScript), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._confirmAlert), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._target), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._onChangeAction), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._actionCondition), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._designTimeAction), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._ajaxTarget), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._onDropAction), parameter) && 
				operation.ApplyTo(ValdazaElement.GetExpression(this._dropTarget), parameter) ;
		}

		/// <summary>
		/// Chooses the action text to use. The normal action is always evaluated; in design mode a
		/// non-empty design-time action replaces it. For example, action "Save()" with design-time
		/// "" stays "Save()", while a design-time "DoNothing()" becomes null. The match is exact
		/// and case-sensitive, so " DoNothing()" with a leading space is kept.
		/// </summary>
		public String GetActionResult(ProgEvalContext evalCtx) {
			String result = this.GetAction(evalCtx);
			if ( evalCtx.RenderingContext.IsDesignMode() ) {
				String designTime = this.GetDesignTimeAction(evalCtx);
				if ( !String.IsNullOrEmpty(designTime) ) result = designTime;
			}
			if ( result != null && result.Equals("DoNothing()") ) result = null;
			return result;
		}

		/// <summary>
		/// Only a null evaluated target falls back to the default; an empty string is returned as
		/// is.
		/// </summary>
		public String GetAjaxTargetOrDefault(ProgEvalContext evalCtx) {
			String ajaxTarget = this.GetAjaxTarget(evalCtx);
			if ( ajaxTarget != null ) return ajaxTarget;
			return this.GetDefaultAjaxTarget(evalCtx);
		}

		/// <summary>
		/// Virtual so subclasses can pick another default; here it is the element's name or id from
		/// GetNameOrId.
		/// </summary>
		public virtual String GetDefaultAjaxTarget(ProgEvalContext evalCtx) {
			return this.GetNameOrId(evalCtx);
		}

		/// <summary>
		/// Registers the abstract type with empty tag name and prefix; the Factory's IsAbstract and
		/// CreateObject keep it from being instantiated.
		/// </summary>
		public static Factory FACTORY = 
			new Factory(
				"ValdazaRenderActionElement",
				"",
				"",
				typeof(ValdazaRenderActionElement)
			);
		
		/// <summary>
		/// Hides the base Factory with new and adds one descriptor for each setting of the element.
		/// </summary>
		[GlobalizedObject("Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase")]
        public new class Factory : ValdazaRenderElement.Factory  {

			/// <summary>
			/// Each descriptor gets a property name, a second name that is sometimes written
			/// differently (onClick and onclick, actionScript and action_script), a value domain
			/// and, for expression-backed settings, an expression mode.
			/// </summary>
			public Factory(String name,String valdazaTagName,String valdazaTagPrefix,Type tp) 
					: base(name,valdazaTagName,valdazaTagPrefix,tp) {
				this.DestinationProperty = new UbiValdazaProperty(this, "destination", "destination", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
				this.OnClickProperty = new UbiValdazaProperty(this, "onClick", "onclick", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
				// Only action and onChangeAction use COMPILED_EXPRESSION; the other expression
				// settings use ONLY_EXPRESSION, though CompileExpression compiles every expression
				// field either way.
				this.ActionProperty = new UbiValdazaProperty(this, "action", "action", UbiString.DefaultDomain, ValdazaExpressionModeEnum.COMPILED_EXPRESSION);
				this.ActionScriptProperty = new UbiValdazaProperty(this, "actionScript", "action_script", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
				this.ConfirmAlertProperty = new UbiValdazaProperty(this, "confirmAlert", "confirm_alert", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
				// Enum settings get domains built from the enum types, passing true to MakeDomain.
				this.ActionModeProperty = new UbiValdazaProperty(this, "actionMode", "actionMode", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaActionModeEnum), true));
				this.IndexModeProperty = new UbiValdazaProperty(this, "indexMode", "indexMode", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaIndexModeEnum), true));
				this.TargetProperty = new UbiValdazaProperty(this, "target", "target", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
				this.OnChangeActionProperty = new UbiValdazaProperty(this, "onChangeAction", "onchange_action", UbiString.DefaultDomain, ValdazaExpressionModeEnum.COMPILED_EXPRESSION);
				this.ActionConditionProperty = new UbiValdazaProperty(this, "actionCondition", "actionCondition", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
				this.DesignTimeActionProperty = new UbiValdazaProperty(this, "designTimeAction", "designTimeAction", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
				// Descriptors without an expression mode correspond to the auto-properties
				// (booleans, AsyncPage, AjaxAction), which are never compiled or given to
				// operations.
				this.IsAsyncProperty = new UbiValdazaProperty(this, "isAsync", "isAsync", UbiBoolean.DefaultDomain);
				this.SimplifyUrlProperty = new UbiValdazaProperty(this, "simplifyUrl", "simplifyUrl", UbiBoolean.DefaultDomain);
				this.AsyncPageProperty = new UbiValdazaProperty(this, "asyncPage", "asyncPage", UbiString.DefaultDomain);
				this.AjaxTargetProperty = new UbiValdazaProperty(this, "ajaxTarget", "ajaxTarget", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
				this.AjaxActionProperty = new UbiValdazaProperty(this, "ajaxAction", "ajaxAction", UbiString.DefaultDomain);
				this.UseSecurityProviderProperty = new UbiValdazaProperty(this, "useSecurityProvider", "useSecurityProvider", UbiBoolean.DefaultDomain);
				this.RegisterDragProperty = new UbiValdazaProperty(this, "registerDrag", "registerDrag", UbiBoolean.DefaultDomain);
				this.OnDropActionProperty = new UbiValdazaProperty(this, "onDropAction", "onDropAction", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
				this.DropTargetProperty = new UbiValdazaProperty(this, "dropTarget", "dropTarget", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ONLY_EXPRESSION);
			}

			/// <summary>
			/// Readonly fields, each assigned once in the constructor above.
			/// </summary>
			public readonly UbiValdazaProperty DestinationProperty;

			public readonly UbiValdazaProperty OnClickProperty;

			public readonly UbiValdazaProperty ActionProperty;

			public readonly UbiValdazaProperty ActionScriptProperty;

			public readonly UbiValdazaProperty ConfirmAlertProperty;

			public readonly UbiValdazaProperty ActionModeProperty;

			public readonly UbiValdazaProperty IndexModeProperty;

			public readonly UbiValdazaProperty TargetProperty;

			public readonly UbiValdazaProperty OnChangeActionProperty;

			public readonly UbiValdazaProperty ActionConditionProperty;

			public readonly UbiValdazaProperty DesignTimeActionProperty;

			public readonly UbiValdazaProperty IsAsyncProperty;

			public readonly UbiValdazaProperty SimplifyUrlProperty;

			public readonly UbiValdazaProperty AsyncPageProperty;

			public readonly UbiValdazaProperty AjaxTargetProperty;

			public readonly UbiValdazaProperty AjaxActionProperty;

			public readonly UbiValdazaProperty UseSecurityProviderProperty;

			public readonly UbiValdazaProperty RegisterDragProperty;

			public readonly UbiValdazaProperty OnDropActionProperty;

			public readonly UbiValdazaProperty DropTargetProperty;

            /// <summary>
            /// Marks the element type as abstract for the factory system, matching the abstract
            /// class.
            /// </summary>
            public override Boolean IsAbstract {
                get { return true; }
            }

            /// <summary>
            /// Edit support is disabled for this factory.
            /// </summary>
            public override Boolean IsEditEnabled {
                get { return false; }
            }

			/// <summary>
			/// Always throws, so the factory can describe the type but never build an instance.
			/// </summary>
			public override UbiSerializableObject CreateObject(Object parent) {
				throw new UbiException(" class");
			}
		}
	}
}
#pragma warning restore 1591

/*
 * Declares a popup element: its window options and control bindings are kept as expressions and
 * read through the Get methods against an evaluation context. CompileI turns the Parameters text
 * into a list of declared parameters, and compiles child elements inside a scope where those with
 * a default are local variables. At run time HandlePopupCall_s resolves a call string such as
 * "page.popup(args)" to one of these elements. HandlePopupCall then registers a new popup
 * sub-session context, fills it through _initPopupContext, binds call arguments to the declared
 * parameters by position and returns the context id. BeginRenderPopup renders the page resource
 * that the popup points to.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Core;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tags.Render.Helpers;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using System.ComponentModel;
using Sage.Shared.Core;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Tags.Enum;
// METAGEN-BEGIN (DO NOT REMOVE)
namespace Valdaza.Kernel.Tags.Render {

	public sealed class valdaza_includepopup : ValdazaRenderChainedElement {
		/// <summary>
		/// Declared parameters, in declaration order, as popupParam entries; rebuilt by every
		/// CompileI and read by every HandlePopupCall, always under its SyncRoot lock.
		/// </summary>
		private UbiArrayList _paramInfo;
		/// <summary>
		/// Each attribute field holds what Parse returned from the property setter until
		/// CompileExpression replaces it with its compiled form.
		/// </summary>
		private object _title;
		private object _directRender;
		private object _forceNoReset;
		private object _resizable;
		private object _fullScreen;
		private object _toolBar;
		private object _scrollBar;
		private object _statusBar;
		private object _directoryBar;
		private object _windowMode;
		private object _displayScript;
		private object _popupControlSubElement;
		private object _sourceControl;
		private object _outputControl;
		private object _popupControl;
		private object _popupInControl;

		/// <summary>
		/// One declared parameter; paramValue stays null when the declaration has no ":expression"
		/// part.
		/// </summary>
		private class popupParam {
			public string paramName;
			public UbiExpression paramValue;

			public popupParam() {
			}
		}

        /// <summary>
        /// Resolves the element named by the sourceControl attribute through the inherited helper;
        /// CompileI calls this with a null evaluation context.
        /// </summary>
        public ValdazaElement GetSourceControl(ProgCompileContext compileContext, ProgEvalContext evalCtx) { 
			return GetSourceControl(compileContext, evalCtx, _sourceControl, this); 
		}

		public ValdazaElement GetOutputControl(ProgCompileContext compileContext, ProgEvalContext evalCtx) { 
			return GetOutputControl(compileContext, evalCtx, _outputControl, this); 	
		}

		/// <summary>
		/// Reads the popupControl attribute through the "out" helper, the same one
		/// GetPopupInControl falls back to.
		/// </summary>
		public ValdazaElement GetPopupControl(ProgCompileContext compileContext, ProgEvalContext evalCtx) { 
			return GetPopupOutControl(compileContext, evalCtx, _popupControl, this); 
		}

		/// <summary>
		/// When popupInControl resolves to no element, the popupControl target is used instead, so
		/// one attribute can serve both directions.
		/// </summary>
		public ValdazaElement GetPopupInControl(ProgCompileContext compileContext, ProgEvalContext evalCtx) { 
			ValdazaElement popupInControl = GetPopupInControl(compileContext, evalCtx, _popupInControl, this);
			if (popupInControl == null) {
				popupInControl = GetPopupOutControl(compileContext, evalCtx, _popupControl, this);
			}
			return popupInControl; 
		}

		/// <summary>
		/// Always true for this element.
		/// </summary>
		public override bool isIgnoreSearch()
		{
			return true;
		}

		/// <summary>
		/// Every instance is built from the static FACTORY, which also holds the property
		/// descriptors.
		/// </summary>
		public valdaza_includepopup(object parent) : base(FACTORY, parent) {
		}
		[Category("BaseParameter")]		
		public string Title {
			get { return Format(_title); }
			set { _title = Parse(value); }
		}

		public string GetTitle(ProgEvalContext evalCtx) {
			return (string)GetStringValue(_title, evalCtx);
		}

		[Browsable(false)]
		[Category("BaseParameter")]		
		[TypeConverter(typeof(UbiBooleanConverter))]
		public string DirectRender {
			get { return Format(_directRender); }
			set { _directRender = Parse(value); }
		}

		/// <summary>
		/// Each boolean getter returns false when its attribute was never set, instead of
		/// evaluating a null expression.
		/// </summary>
		public bool GetDirectRender(ProgEvalContext evalCtx) {
			if (_directRender == null)
				return false;
			return (bool)GetBooleanValue(_directRender, evalCtx);
		}

		[Browsable(false)]
		[Category("BaseParameter")]		
		[TypeConverter(typeof(UbiBooleanConverter))]
		public string ForceNoReset {
			get { return Format(_forceNoReset); }
			set { _forceNoReset = Parse(value); }
		}

		public bool GetForceNoReset(ProgEvalContext evalCtx) {
			if (_forceNoReset == null)
				return false;
			return (bool)GetBooleanValue(_forceNoReset, evalCtx);
		}

		[Category("BaseParameter")]		
		[TypeConverter(typeof(UbiBooleanConverter))]
		public string Resizable {
			get { return Format(_resizable); }
			set { _resizable = Parse(value); }
		}

		public bool GetResizable(ProgEvalContext evalCtx) {
			if (_resizable == null)
				return false;
			return (bool)GetBooleanValue(_resizable, evalCtx);
		}

		[Category("BaseParameter")]		
		[TypeConverter(typeof(UbiBooleanConverter))]
		public string FullScreen {
			get { return Format(_fullScreen); }
			set { _fullScreen = Parse(value); }
		}

		public bool GetFullScreen(ProgEvalContext evalCtx) {
			if (_fullScreen == null)
				return false;
			return (bool)GetBooleanValue(_fullScreen, evalCtx);
		}

		[Category("BaseParameter")]		
		[TypeConverter(typeof(UbiBooleanConverter))]
		public string ToolBar {
			get { return Format(_toolBar); }
			set { _toolBar = Parse(value); }
		}

		public bool GetToolBar(ProgEvalContext evalCtx) {
			if (_toolBar == null)
				return false;
			return (bool)GetBooleanValue(_toolBar, evalCtx);
		}

		[Category("BaseParameter")]		
		[TypeConverter(typeof(UbiBooleanConverter))]
		public string ScrollBar {
			get { return Format(_scrollBar); }
			set { _scrollBar = Parse(value); }
		}

		public bool GetScrollBar(ProgEvalContext evalCtx) {
			if (_scrollBar == null)
				return false;
			return (bool)GetBooleanValue(_scrollBar, evalCtx);
		}

		[Category("BaseParameter")]		
		[TypeConverter(typeof(UbiBooleanConverter))]
		public string StatusBar {
			get { return Format(_statusBar); }
			set { _statusBar = Parse(value); }
		}

		public bool GetStatusBar(ProgEvalContext evalCtx) {
			if (_statusBar == null)
				return false;
			return (bool)GetBooleanValue(_statusBar, evalCtx);
		}

		[Category("BaseParameter")]		
		[TypeConverter(typeof(UbiBooleanConverter))]
		public string DirectoryBar {
			get { return Format(_directoryBar); }
			set { _directoryBar = Parse(value); }
		}

		public bool GetDirectoryBar(ProgEvalContext evalCtx) {
			if (_directoryBar == null)
				return false;
			return (bool)GetBooleanValue(_directoryBar, evalCtx);
		}

		[Category("BaseParameter")]		
		public string WindowMode {
			get { return Format(_windowMode); }
			set { _windowMode = Parse(value); }
		}

		/// <summary>
		/// An unset windowMode defaults to "window".
		/// </summary>
		public string GetWindowMode(ProgEvalContext evalCtx) {
			if (_windowMode == null)
				return "window";
			return (string)GetStringValue(_windowMode, evalCtx);
		}

		[Category("Scripting")]		
		public string DisplayScript {
			get { return Format(_displayScript); }
			set { _displayScript = Parse(value); }
		}

		public string GetDisplayScript(ProgEvalContext evalCtx) {
			return (string)GetStringValue(_displayScript, evalCtx);
		}

		[Browsable(false)]
		[Category("Scripting")]		
		public string PopupControlSubElement {
			get { return Format(_popupControlSubElement); }
			set { _popupControlSubElement = Parse(value); }
		}

		public string GetPopupControlSubElement(ProgEvalContext evalCtx) {
			return (string)GetStringValue(_popupControlSubElement, evalCtx);
		}

		[Category("Scripting")]		
		public string SourceControl {
			get { return Format(_sourceControl); }
			set { _sourceControl = Parse(value); }
		}

		[Category("Scripting")]		
		public string OutputControl {
			get { return Format(_outputControl); }
			set { _outputControl = Parse(value); }
		}

		[Category("Scripting")]		
		public string PopupControl {
			get { return Format(_popupControl); }
			set { _popupControl = Parse(value); }
		}


		/// <summary>
		/// Raw text of the parameter declarations, such as "id:1, label"; it is a plain string,
		/// parsed only in CompileI and never passed through Parse or Compile.
		/// </summary>
		[Category("Scripting")]		
		public string Parameters { get; set; }
		
		public string GetParameters() {
			return Parameters;
		}

		[Category("Scripting")]		
		public string PopupInControl {
			get { return Format(_popupInControl); }
			set { _popupInControl = Parse(value); }
		}
		
		/// <summary>
		/// Only PARENT_RENDERING changes behaviour here: it makes HandlePopupCall freeze argument
		/// values at call time.
		/// </summary>
		[Browsable(false)]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public ValdazaPopupEvaluationModeEnum? EvaluationMode { get; set; }

		/// <summary>
		/// When set, HandlePopupCall chains a device sub-session context carrying this value onto
		/// the popup context.
		/// </summary>
		[Browsable(false)]
		public string SubDevice { get; set; }

		/// <summary>
		/// Runs after the base compile and swaps each stored attribute for its compiled expression,
		/// keyed "valdaza_includepopup@" plus the attribute name.
		/// </summary>
		protected override void CompileExpression(ProgCompileContext compileContext) {
			base.CompileExpression(compileContext);
			_title = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@title", _title, compileContext);
			_directRender = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@directRender", _directRender, compileContext);
			_forceNoReset = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@forceNoReset", _forceNoReset, compileContext);
			_resizable = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@resizable", _resizable, compileContext);
			_fullScreen = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@fullScreen", _fullScreen, compileContext);
			_toolBar = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@toolBar", _toolBar, compileContext);
			_scrollBar = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@scrollBar", _scrollBar, compileContext);
			_statusBar = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@statusBar", _statusBar, compileContext);
			_directoryBar = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@directoryBar", _directoryBar, compileContext);
			_windowMode = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@windowMode", _windowMode, compileContext);
			_displayScript = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@displayScript", _displayScript, compileContext);
			_popupControlSubElement = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@popupControlSubElement", _popupControlSubElement, compileContext);
			_sourceControl = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@sourceControl", _sourceControl, compileContext);
			_outputControl = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@outputControl", _outputControl, compileContext);
			_popupControl = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@popupControl", _popupControl, compileContext);
			_popupInControl = Valdaza.Kernel.Core.CoreElements.ValdazaElement.Compile("valdaza_includepopup@popupInControl", _popupInControl, compileContext);
		}

		/// <summary>
		/// Applies the operation to the base expressions, then to each attribute expression in
		/// field order; the &amp;&amp; chain stops at the first ApplyTo that returns false and the
		/// method returns false. Parameters, EvaluationMode and SubDevice are plain values and are
		/// not visited.
		/// </summary>
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
			bool cont = base.PropagateOperationToExpression(operation, parameter);
			cont = cont &&
				operation.ApplyTo(GetExpression(_title), parameter) &&
				operation.ApplyTo(GetExpression(_directRender), parameter) &&
				operation.ApplyTo(GetExpression(_forceNoReset), parameter) &&
				operation.ApplyTo(GetExpression(_resizable), parameter) &&
				operation.ApplyTo(GetExpression(_fullScreen), parameter) &&
				operation.ApplyTo(GetExpression(_toolBar), parameter) &&
				operation.ApplyTo(GetExpression(_scrollBar), parameter) &&
				operation.ApplyTo(GetExpression(_statusBar), parameter) &&
				operation.ApplyTo(GetExpression(_directoryBar), parameter) &&
				operation.ApplyTo(GetExpression(_windowMode), parameter) &&
				operation.ApplyTo(GetExpression(_displayScript), parameter) &&
				operation.ApplyTo(GetExpression(_popupControlSubElement), parameter) &&
				operation.ApplyTo(GetExpression(_sourceControl), parameter) &&
				operation.ApplyTo(GetExpression(_outputControl), parameter) &&
				operation.ApplyTo(GetExpression(_popupControl), parameter) &&
				operation.ApplyTo(GetExpression(_popupInControl), parameter);
			return cont;
		}
		
		
		
		public ValdazaRenderResult BeginRenderPopup(RenderingContext ctx) {
			// The page is looked up from this element's resource attribute; a missing page throws
			// a localized error naming that resource.
			valdaza_page pageSource = (valdaza_page)GetResource(ctx);
			if (pageSource == null)
				throw new UbiException(UbiString.Format(RenderLocalizedStringsBase.ERR_PAGE_NOT_FOUND, GetResourceSt(ctx.EvalContext)));

			// The whole page is rendered through the render engine, so the result is DONE whatever
			// the page produced.
			ctx.RenderEngine.Render(ctx, pageSource);
			return ValdazaRenderResult.DONE;
		}

		#region ValdazaSubSessionRoot
		public override string SubResourceType { get { return ValdazaResourceStrings.PAGE_RESOURCE; } }
		#endregion ValdazaSubSessionRoot

		public override void CompileI(ProgCompileContext compileContext, bool ignoreChild) {
			//obligatoire pour l'instant
			GetSourceControl(compileContext, null);
			GetOutputControl(compileContext, null);

			// When Parameters is null, no scope is pushed and _paramInfo keeps whatever it held
			// before.
			string paramInfo = Parameters;

			try {
				if (paramInfo != null) {
					// The pushed scope holds the parameter variables while the children compile in
					// base.CompileI below; the finally block pops it only when it was pushed, so
					// push and pop stay paired even if compiling throws.
					compileContext.PushScope(true);
					//on declare les parametres du site populaire comme des variables accessibles
					UbiScope localScope = compileContext.Scope;
					// A fresh list is built on each compile, so entries from an earlier compile do
					// not pile up.
					_paramInfo = new UbiArrayList();
					lock (_paramInfo.SyncRoot) {
						int paramPos = 0;
						int commaPos = 0;
						bool stop = false;
						// Splits on each comma; when none is left the rest of the text is the last
						// piece. Example: "id:1, label" gives "id:1" (name id, default expression
						// 1) and "label" (name label, no default).
						while (!stop) {
							commaPos = paramInfo.IndexOf(",", paramPos);
							if (commaPos < 0) {
								commaPos = paramInfo.Length;
								stop = true;
							}
							// Each piece runs from paramPos up to the comma, or to the end of the
							// text for the last one, and is trimmed.
							string param = UbiString.SubString(paramInfo, paramPos, commaPos).Trim();
							string paramName = null;
							string paramExpr = null;
							UbiExpression paramValue = null;
							// Only the first colon splits name from expression, so any later
							// colons stay part of the expression.
							int colonIndex = param.IndexOf(":");
							if (colonIndex >= 0) {
								paramName = UbiString.SubString(param, 0, colonIndex).Trim();
								paramExpr = UbiString.SubString(param, colonIndex + 1).Trim();
								paramValue = compileContext.Compile(paramExpr);
							}
							else {
								paramName = param;
							}
							popupParam param2 = new popupParam();
							param2.paramName = paramName;
							param2.paramValue = paramValue;
							_paramInfo.Add(param2);
							// Only parameters with a default become local variables, typed by the
							// domain of that default expression; "label" above gets no variable.
							if (paramValue != null)
								localScope.AddLocalVariable(paramName, paramValue.Domain);
							// Moving past the comma; for the last piece this puts paramPos beyond
							// the text, but stop already ends the loop.
							paramPos = commaPos + 1;
						}
					}
				}
				base.CompileI(compileContext, false);
			} finally {
				if (paramInfo != null)
					compileContext.PopScope();
			}
		}
		#region ValdazaPopupRoot 
		public bool GetForceNoResetFormErrors(ProgEvalContext ctx) { return GetForceNoReset(ctx); }
		#endregion ValdazaPopupRoot


		#region ValdazaPopupResource
		public bool GetIsResizable(ProgEvalContext ctx) { return GetResizable(ctx); }
		public bool GetIsFullScreen(ProgEvalContext ctx) { return GetFullScreen(ctx); }
		public bool GetHasDirectoryBar(ProgEvalContext evalCtx) { return GetDirectoryBar(evalCtx); }
		public bool GetHasScrollBar(ProgEvalContext evalCtx) { return GetScrollBar(evalCtx); }
		public bool GetHasStatusBar(ProgEvalContext evalCtx) { return GetStatusBar(evalCtx); }
		public bool GetHasToolBar(ProgEvalContext evalCtx) { return GetToolBar(evalCtx); }
		#endregion ValdazaPopupResource
		
		/// <summary>
		/// Resolves a call such as "orders.pick(1,2)" to its popup element and passes the text from
		/// the first "(" on as the argument list.
		/// </summary>
		public static string HandlePopupCall_s(RenderingContext ctx , ValdazaResource parentRootResource, string popupCall) {
			ProgEvalContext evalCtx = ctx.EvalContext;
			ValdazaResource page = parentRootResource;
			valdaza_includepopup popup = null;

			// A "(" at index 0 gives paramStart 0, so the whole call text is taken as the popup
			// name.
			int paramStart = popupCall.IndexOf("(");
			string popupName = null;
			string popupParam = null;
			if (paramStart > 0) {
				popupName = UbiString.SubString(popupCall, 0, paramStart);
				popupParam = UbiString.SubString(popupCall, paramStart);
			} else {
				popupName = popupCall;
			}

			// The dot is searched only in the name part, so dots inside arguments are ignored.
			// With "orders.pick", pageName is "orders" and popupName "pick". Without a dot the
			// search stays in parentRootResource.
			int dot = popupName.IndexOf(".");
			if (dot > 0) {
				string pageName = UbiString.SubString(popupName, 0, dot);
				popupName = UbiString.SubString(popupName, dot + 1);
				page = ctx.CompileContext.GetResource(ValdazaResourceStrings.PAGE_RESOURCE, pageName);
			}
			if (page != null)
				popup = (valdaza_includepopup)((ValdazaElement)page).SearchElementByName(ctx.CompileContext, evalCtx, popupName);

			// Both a missing page and a missing element end here; with no page the message starts
			// with an empty page name.
			if (popup == null)
				throw new UbiException("can't find popup for : " + (page != null ? ((ValdazaElement)page).GetNameOrId(evalCtx) : "") + "." + popupName);
			
			return popup.HandlePopupCall(ctx, popupParam);
		}
		
		/// <summary>
		/// Returns the id of a new popup context registered in the session. Call arguments are
		/// matched to declarations by position, and a missing or empty argument keeps the declared
		/// default.
		/// </summary>
		public string HandlePopupCall(RenderingContext ctx , string popupParam) {
			ProgCompileContext compileCtx = ctx.CompileContext;
			ProgEvalContext evalCtx = ctx.EvalContext;
			string name = GetNameOrId(evalCtx);
			ValdazaSession session = evalCtx.Session;

			ValdazaSubSessionPopupContext popupContext = new ValdazaSubSessionPopupContext();
			// Each call registers a new context, so two calls to the same popup get different ids.
			string popupId = session.RegisterSessionContext(popupContext);
			_initPopupContext(ctx, popupContext);

			if (this.SubDevice != null) {
				var subDeviceContext = new ValdazaSubSessionDeviceContext() { Device = this.SubDevice };
				popupContext.ChainedContext = subDeviceContext;
			}
			
			// With no declared parameters the id is returned straight away and any call arguments
			// are not read.
			if (_paramInfo == null || _paramInfo.Count <= 0)
				return popupId;

			//set parameters values
			int start, index;
			// Start at 1 to step over the opening "(" of the argument list.
			start =  1;
			index = 0;
			// _paramInfo is shared by every call to this element, and this block reads its
			// entries, so it runs under the list's lock.
			lock (_paramInfo.SyncRoot) {
				bool stop = false;
				// Seeded with the declared defaults; arguments given in the call overwrite entries
				// by position.
				UbiExpression[] paramValues = new UbiExpression[_paramInfo.Count];
				for (int i = 0; i < paramValues.Length; i++)
					paramValues[i] = ((valdaza_includepopup.popupParam)_paramInfo[i]).paramValue;
				// A length of 2 or less, as in "()", leaves all defaults as they are.
				if (popupParam != null && popupParam.Length > 2) {
					while (!stop) {
						int next = start;
						int end = popupParam.IndexOf(',', next);
						int backPar = popupParam.IndexOf('(', next);
						// If a "(" comes before the next comma, the scan jumps past the first ")"
						// and looks for the comma after it. Example: in "(a, f(b,c), d)" the
						// arguments are "a", "f(b,c)" and "d".
						if (end != -1 && backPar >= 0 && backPar < end) {
							next = popupParam.IndexOf(')', next) + 1;
							end = popupParam.IndexOf(',', next);
						}
						if (end == -1) {
							// With no further comma, the argument ends at the last ")", which is
							// the closing parenthesis of the list.
							end = popupParam.LastIndexOf(')');
							stop = true;
						}

						string param = UbiString.SubString(popupParam, start, end).Trim();
						// An empty argument, as the first one in "(,5)", keeps its default; index
						// still moves on so later arguments keep their positions.
						if (param.Length > 0) {
							// Arguments are compiled again on every call with the rendering
							// context's compile context.
							UbiExpression paramValue = compileCtx.Compile(param);
							paramValues[index] = paramValue;
						}
						start = end + 1;
						index++;
					}
				}

				//add parameters to popup context
				using (SbfContext env = SbfContext.FromExpressionContext(ctx.EvalContext)) {
					// Every declared parameter is registered, including those whose value is still
					// null.
					for (int i = 0; i < _paramInfo.Count; i++) {
						valdaza_includepopup.popupParam par = (valdaza_includepopup.popupParam)_paramInfo[i];
						UbiExpression parValue = paramValues[i];
						if (this.EvaluationMode == ValdazaPopupEvaluationModeEnum.PARENT_RENDERING && parValue != null) {
							// In PARENT_RENDERING mode each value is evaluated now against the
							// caller's ThisObj and frozen as a string constant. The constant
							// is used for this call only. A parameter with no value is passed
							// on as null.
							parValue = new UbiConstantExpression(UbiString.DefaultDomain, parValue.GetValue(env, ctx.EvalContext.ThisObj));
						}
						// Parameters are registered under this element's name or id, as read from
						// the evaluation context.
						popupContext.RegisterPopupParam(name, par.paramName, parValue);
					}
				}
			}

			return popupId;
		}

        /// <summary>
        /// Copies onto the popup context what is needed when the popup later returns results: this
        /// element, whether its output is read-only, its resource, the no-reset flag and the
        /// caller's ThisObj.
        /// </summary>
        private void _initPopupContext(RenderingContext ctx , ValdazaSubSessionPopupContext popupContext) {
			ProgCompileContext compileCtx = ctx.CompileContext;
			ProgEvalContext evalCtx = ctx.EvalContext;

			popupContext.PopupObject = this;

			//on recupere le control de sortie
			ValdazaElement outputControl = this.GetOutputControl(compileCtx, evalCtx);
			// Read-only comes from the output control only when it is a valdaza_formelement or
			// valdaza_formelement_chained; any other element type counts as writable.
			bool isReadOnlyOutput = false;
			if (outputControl != null) {
				if (outputControl is valdaza_formelement)
					isReadOnlyOutput = ((valdaza_formelement) outputControl).GetReadOnly(evalCtx);
				else if (outputControl is valdaza_formelement_chained)
					isReadOnlyOutput = ((valdaza_formelement_chained) outputControl).GetReadOnly(evalCtx);
			} else {
				// No output control means nothing can be written back, so the output counts as
				// read-only.
				isReadOnlyOutput = true;
			}
			
			//on enregistre les paramètres pour d'éventuelles transmissions 
			popupContext.PopupIsReadOnlyOutput = isReadOnlyOutput;
			popupContext.PopupResource = GetResourceSt(evalCtx);
			popupContext.ForceNoResetForm = GetForceNoReset(evalCtx);
			popupContext.ThisObj = evalCtx.ThisObj;
		}
		
		/// <summary>
		/// Adds nothing to the base rendering; popup content is rendered through BeginRenderPopup.
		/// </summary>
		public override ValdazaRenderResult BeginRender(RenderingContext ctx , DeviceElement elm , HostControl hostControl, HostContainer parentHostContainer, bool contextChange) {
			return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
		}

		/// <summary>
		/// The first argument matches the compile keys and the second and third arguments hold the
		/// tag name and prefix.
		/// </summary>
		public static Factory FACTORY = new Factory("valdaza_includepopup", "includepopup", "valdaza-render", typeof(valdaza_includepopup));
		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : ValdazaRenderChainedElement.Factory {
			
			public readonly UbiValdazaProperty TitleProperty;
			
			public readonly UbiValdazaProperty DirectRenderProperty;
			
			public readonly UbiValdazaProperty ForceNoResetProperty;
			
			public readonly UbiValdazaProperty ResizableProperty;
			
			public readonly UbiValdazaProperty FullScreenProperty;
			
			public readonly UbiValdazaProperty ToolBarProperty;
			
			public readonly UbiValdazaProperty ScrollBarProperty;
			
			public readonly UbiValdazaProperty StatusBarProperty;
			
			public readonly UbiValdazaProperty DirectoryBarProperty;
			
			public readonly UbiValdazaProperty WindowModeProperty;
			
			public readonly UbiValdazaProperty DisplayScriptProperty;
			
			public readonly UbiValdazaProperty PopupControlSubElementProperty;
			
			public readonly UbiValdazaProperty SourceControlProperty;
			
			public readonly UbiValdazaProperty OutputControlProperty;
			
			public readonly UbiValdazaProperty PopupControlProperty;
			
			public readonly UbiValdazaProperty ParametersProperty;
			
			public readonly UbiValdazaProperty PopupInControlProperty;
			
			public readonly UbiValdazaProperty EvaluationModeProperty;
			
			public readonly UbiValdazaProperty SubDeviceProperty;
			

			/// <summary>
			/// Builds one descriptor for each property of the element.
			/// </summary>
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) {

				// Create properties
				TitleProperty = new UbiValdazaProperty(this, "title", "title", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				DirectRenderProperty = new UbiValdazaProperty(this, "directRender", "directRender", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				ForceNoResetProperty = new UbiValdazaProperty(this, "forceNoReset", "forceNoReset", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				ResizableProperty = new UbiValdazaProperty(this, "resizable", "resizable", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				FullScreenProperty = new UbiValdazaProperty(this, "fullScreen", "fullScreen", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				ToolBarProperty = new UbiValdazaProperty(this, "toolBar", "toolBar", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				// For scrollBar, statusBar and directoryBar the third argument is all lower case
				// while the second is not.
				ScrollBarProperty = new UbiValdazaProperty(this, "scrollBar", "scrollbar", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				StatusBarProperty = new UbiValdazaProperty(this, "statusBar", "statusbar", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				DirectoryBarProperty = new UbiValdazaProperty(this, "directoryBar", "directorybar", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				WindowModeProperty = new UbiValdazaProperty(this, "windowMode", "windowMode", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				DisplayScriptProperty = new UbiValdazaProperty(this, "displayScript", "displayScript", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				PopupControlSubElementProperty = new UbiValdazaProperty(this, "popupControlSubElement", "popupControlSubElement", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				SourceControlProperty = new UbiValdazaProperty(this, "sourceControl", "sourceControl", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				OutputControlProperty = new UbiValdazaProperty(this, "outputControl", "outputControl", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				PopupControlProperty = new UbiValdazaProperty(this, "popupControl", "popupControl", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				// Unlike the attribute properties above, parameters, evaluationMode and subDevice
				// are created without ValdazaExpressionModeEnum.NonUpdatable.
				ParametersProperty = new UbiValdazaProperty(this, "parameters", "parameters", UbiString.DefaultDomain);
				PopupInControlProperty = new UbiValdazaProperty(this, "popupInControl", "popupInControl", UbiString.DefaultDomain, ValdazaExpressionModeEnum.NonUpdatable);
				// Uses a domain built from ValdazaPopupEvaluationModeEnum, with true passed as the
				// second argument of MakeDomain, in line with the nullable EvaluationMode
				// property.
				EvaluationModeProperty = new UbiValdazaProperty(this, "evaluationMode", "evaluationMode", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaPopupEvaluationModeEnum), true));
				SubDeviceProperty = new UbiValdazaProperty(this, "subDevice", "subDevice", UbiString.DefaultDomain);
				
			}

			/// <summary>
			/// Builds the element under the given parent; the constructor then takes FACTORY as its
			/// factory.
			/// </summary>
			public override UbiSerializableObject CreateObject(object parent) {
				return new valdaza_includepopup(parent);
			}

			public override bool IsEditEnabled {
				get { return true; }
			}

			public override bool IsAbstract {
				get { return false; }
			}


		}
	}
}
// METAGEN-END (DO NOT REMOVE)

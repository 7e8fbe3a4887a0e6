/*
 * Defines the "page" render tag: a styled container resource that holds page-level settings such
 * as title, metadata, scripting hooks, margins, background, paging and icons. Six settings can
 * hold expressions: Title, OnLoad, ExternalSource, Favicon, AppleTouchIcon and OnLoadCondition.
 * Their setters parse the text into an object field, CompileExpression replaces that field with
 * its compiled form, and the Get methods taking a ProgEvalContext evaluate it. All other settings
 * are plain strings or untyped values. BeginRender recompiles the page on every call, then applies
 * the page number, page break and secure mode to the rendering context before calling the base
 * render. A page whose IsSubPage evaluates true refuses direct post-load and is filtered at design
 * time. CompileI pushes a compile scope when the first child is a valdaza_page_params.
 */
using Sage.Shared.Core;

using Valdera.Kernel.Expressions;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.Style;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using System.ComponentModel;

namespace Valdaza.Kernel.Tags.Render
{
	#region valdaza_page
	
	public sealed class valdaza_page : ValdazaStyleContainerResource
	{
        public valdaza_page(object parent) : base(FACTORY, parent) { }

        #region Properties

        /// <summary>
        /// Holds the parsed form of Title, which CompileExpression later replaces with the compiled
        /// form. The Title getter turns it back into text through base.Format.
        /// </summary>
        object _title;

		#region Title
		[Category("BaseParameter")]
		public string Title
		{
			get { return base.Format(_title); }
			set { _title = ValdazaElement.Parse(value); }
		}
		/// <summary>
		/// Evaluates the stored expression against the given context. This is the value a renderer
		/// should use, rather than the raw Title text.
		/// </summary>
		public string GetTitle(ProgEvalContext evalCtx) { return ValdazaElement.GetStringValue(_title, evalCtx); }
		#endregion

		#region Description
		[Category("BaseParameter")]
		public string Description { get; set; }
		public string GetDescription() { return Description; }
		#endregion

		#region Keywords
		[Category("BaseParameter")]
		public string Keywords { get; set; }
		public string GetKeywords() { return Keywords; }
		#endregion

		/// <summary>
		/// Holds the parsed form of OnLoad, compiled in CompileExpression. _externalSource,
		/// _favicon, _appleTouchIcon and _onLoadCondition follow the same parse, compile and
		/// evaluate pattern.
		/// </summary>
		object _onLoad;

		#region OnLoad
		[Category("Scripting")]
		public string OnLoad
		{
			get { return base.Format(_onLoad); }
			set { _onLoad = ValdazaElement.Parse(value); }
		}
        public string GetOnLoad(ProgEvalContext evalCtx) { return ValdazaElement.GetStringValue(_onLoad, evalCtx); }
		#endregion

		#region OnLoadAction
		[Category("Scripting")]
		public string OnLoadAction { get; set; }
		public string GetOnLoadAction() { return OnLoadAction; }
		#endregion

		#region LeftMargin
		[Category("Format")]
		public string LeftMargin { get; set; }
		public string GetLeftMargin() { return LeftMargin; }
		#endregion

		#region TopMargin
		[Category("Format")]
		public string TopMargin { get; set; }
		public string GetTopMargin() { return TopMargin; }
		#endregion

		#region RightMargin
		[Category("Format")]
		public string RightMargin { get; set; }
		public string GetRightMargin() { return RightMargin; }
		#endregion

		#region BottomMargin
		[Category("Format")]
		public string BottomMargin { get; set; }
		public string GetBottomMargin() { return BottomMargin; }
		#endregion

		#region BgImage
		[Category("Format")]
		public string BgImage { get; set; }
		public string GetBgImage() { return BgImage; }
		#endregion

		#region BgRepeat
		[Category("Format")]
		public string BgRepeat { get; set; }
		public string GetBgRepeat() { return BgRepeat; }
		#endregion

		#region Subpage
		[Category("BaseParameter")]
		public string IsSubPage { get; set; }
		public string GetIsSubPage() { return IsSubPage; }
		#endregion

		#region NeedSecureMode
		public object NeedSecureMode { get; set; }
		public bool GetNeedSecureMode()
		{
			// An unset NeedSecureMode means false, so BeginRender leaves secure mode alone.
			return NeedSecureMode == null ? false : UbiBoolean.Unbox(NeedSecureMode);
		}
		#endregion

		object _externalSource;

		#region ExternalSource
		[Category("BaseParameter"), Browsable(false)]
		public string ExternalSource
		{
			get { return base.Format(_externalSource); }
			set { _externalSource = ValdazaElement.Parse(value); }
		}
        public string GetExternalSource(ProgEvalContext evalCtx) { return ValdazaElement.GetStringValue(_externalSource, evalCtx); }
		#endregion

		#region PageNumber
		[Browsable(false)]
		public object PageNumber { get; set; }
		public int GetPageNumber()
		{
            // This has no null check, unlike the other Get methods here. BeginRender calls it only
            // after confirming PageNumber is set.
            return UbiInteger.Unbox(PageNumber);
		}
		#endregion

		#region ShowPageNumber
		[Browsable(false)]
		public object ShowPageNumber { get; set; }
		public bool GetShowPageNumber()
		{
            // Unlike the other boolean flags on this page, an unset ShowPageNumber defaults to
            // true.
            return ShowPageNumber == null ? true : UbiBoolean.Unbox(ShowPageNumber);
		}
		#endregion

		#region PageFormat
		[Browsable(false)]
		public string PageFormat { get; set; }
        public string GetPageFormat() { return PageFormat; }
		#endregion

		#region PageOrientation

        [TypeConverter(typeof(UbiNullEnumConverter)), Browsable(false)]
        public ValdazaOrientationEnum? PageOrientation { get; set; }
        public ValdazaOrientationEnum? GetPageOrientation() { return PageOrientation; }
		#endregion

		#region ExternalPageNumber
		[Browsable(false)]
		public object ExternalPageNumber { get; set; }
        /// <summary>
        /// An unset ExternalPageNumber reads as 0.
        /// </summary>
        public int GetExternalPageNumber() { return ExternalPageNumber == null ? 0 : UbiInteger.Unbox(ExternalPageNumber); }
		#endregion

		#region PageBreak
		[Browsable(false)]
		[TypeConverter(typeof(UbiBooleanConverter))]
		public object PageBreak { get; set; }
        /// <summary>
        /// An unset PageBreak reads as false. A set value goes through UbiBoolean.Unbox.
        /// </summary>
        public bool GetPageBreak() { return PageBreak == null ? false : UbiBoolean.Unbox(PageBreak); }
		#endregion

		object _favicon;

		#region Favicon
		[Category("Format")]
		public string Favicon
		{
			get { return base.Format(_favicon); }
			set { _favicon = ValdazaElement.Parse(value); }
		}
        public string GetFavicon(ProgEvalContext evalCtx) { return ValdazaElement.GetStringValue(_favicon, evalCtx); }
		#endregion

		object _appleTouchIcon;

		#region AppleTouchIcon
		[Category("Format")]
		public string AppleTouchIcon
		{
			get { return base.Format(_appleTouchIcon); }
			set { _appleTouchIcon = ValdazaElement.Parse(value); }
		}
        public string GetAppleTouchIcon(ProgEvalContext evalCtx) { return ValdazaElement.GetStringValue(_appleTouchIcon, evalCtx); }
		#endregion

		object _onLoadCondition;

		#region OnLoadCondition
		[Category("Scripting")]
		public string OnLoadCondition
		{
			get { return base.Format(_onLoadCondition); }
			set { _onLoadCondition = ValdazaElement.Parse(value); }
		}
        /// <summary>
        /// With no OnLoadCondition, the condition counts as satisfied (true). Otherwise the
        /// compiled expression is evaluated as a boolean in the given context.
        /// </summary>
        public bool GetOnLoadCondition(ProgEvalContext evalCtx) { return _onLoadCondition == null ? true : ValdazaElement.GetBooleanValue(_onLoadCondition, evalCtx); }
		#endregion

		#endregion

		#region Overrides
		// compiler
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
			// Each expression field is replaced by its compiled form. The "valdaza_page@..." label
			// identifies the source property for that expression.
			this._title = ValdazaElement.Compile("valdaza_page@title", _title, compileContext);
		
			this._onLoad = ValdazaElement.Compile("valdaza_page@onLoad", _onLoad, compileContext);
		
			this._externalSource = ValdazaElement.Compile("valdaza_page@externalSource", _externalSource, compileContext);
		
			this._favicon = ValdazaElement.Compile("valdaza_page@favicon", _favicon, compileContext);
		
			this._appleTouchIcon = ValdazaElement.Compile("valdaza_page@appleTouchIcon", _appleTouchIcon, compileContext);
			// All six expression fields must be compiled here. A field left out would keep its
			// parsed, uncompiled form when its Get method evaluates it.
			this._onLoadCondition = ValdazaElement.Compile("valdaza_page@onLoadCondition", _onLoadCondition, compileContext);
		}
		// operation propagation
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			// The leading true lets each term be chained uniformly with &&. The evaluation
			// short-circuits: once the base call or any ApplyTo returns false, the remaining
			// expressions are not visited.
			return
			true
			&& base.PropagateOperationToExpression(operation, parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_title), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_onLoad), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_externalSource), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_favicon), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_onLoadCondition), parameter)
			;
		}
		// Rendering service
		// BeginRender
        public override Valdaza.Kernel.Core.Render.ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
        {
			// We always compile this object, because it may be called several times
			this.Compile(ctx.CompileContext, false);
			
			// The context's page counter is overwritten only when PageNumber is explicitly set.
			// Otherwise the context keeps whatever number it already has.
			if (this.PageNumber != null)
				ctx.PageNumber = this.GetPageNumber();

			// This casts PageBreak directly with (bool), so a non-null value must be a boxed bool
			// here. When PageNumber is also set, IncPageNumber runs after the explicit number is
			// assigned, so the break applies on top of it.
			if (this.PageBreak != null && (bool)this.PageBreak)
				ctx.IncPageNumber();
				
			// ToggleSecureMode is called on every render of a page whose flag is true.
			if (this.GetNeedSecureMode())
				ctx.ValdazaConnector.ToggleSecureMode();
				
			// Page numbering and secure mode are applied to the context before the base render
			// runs, so the base render and the children see the updated state.
			return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
		}


		
        #region Sub page management

		public bool GetIsSubPage(ProgEvalContext ctx)
		{
			// An unset IsSubPage returns false without evaluating anything. Otherwise the text is
			// evaluated as a boolean in the given context, with false passed as the last argument.
			if (this.IsSubPage == null)
				return false;
			return ValdazaElement.GetBooleanValue((object)this.IsSubPage, ctx, false);
		}

		public override bool MayDoDirectPostLoad()
		{
		    // This is called with a null evaluation context, so the IsSubPage text is evaluated
		    // without one. Sub pages return false, and every other page returns true.
		    if (this.GetIsSubPage(null))
		        return false;
		    else
		        return true;
		}

		public override string ResourceType
		{
		    get
		    {
		        // Reports this resource's type using the page resource string.
		        return ValdazaResourceStrings.PAGE_RESOURCE;
		    }
		}

		public override bool IsDesignTimeFiltered()
		{
		    // Uses the same null-context evaluation as MayDoDirectPostLoad, so a page that refuses
		    // direct post-load is also filtered at design time.
		    return this.GetIsSubPage(null);
		}
		
        #endregion
        
        /// <summary>
        /// When the first child is a valdaza_page_params, compilation runs inside a pushed scope. This
        /// keeps the parameters declared by an included page from leaking into the including page.
        /// The finally block pops the scope even when compilation throws.
        /// </summary>
        public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
        {
            // Handle case of include in main page of and include in page
            if (this.ChildrenCount > 0)
            {
                // Only the first child is checked. A valdaza_page_params at any other position
                // does not trigger the pushed scope.
                valdaza_page_params params_ = this.Children[0] as valdaza_page_params;
                if (params_ != null)
                {
                    try
                    {
                        ((UbiCompilationContext)compileContext).PushScope(true);
                        base.CompileI(compileContext, ignoreChild);
                    }
                    finally
                    {
                        ((UbiCompilationContext)compileContext).PopScope();
                    }
                }
                else
                    base.CompileI(compileContext, ignoreChild);
            }
            else
                base.CompileI(compileContext, ignoreChild);
        }

        
        #endregion
        #region Meta
        /// <summary>
        /// Registers the tag as "page" under the "valdaza-render" prefix. CreateObject builds
        /// instances from it.
        /// </summary>
        public new static Factory FACTORY = new Factory("valdaza_page", "page", "valdaza-render", typeof(valdaza_page));
		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaStyleContainerResource.Factory
		{
			// parameters
			public readonly UbiValdazaProperty TitleProperty;
			public readonly UbiValdazaProperty DescriptionProperty;
			public readonly UbiValdazaProperty KeywordsProperty;
	
			public readonly UbiValdazaProperty OnLoadProperty;
			public readonly UbiValdazaProperty OnLoadActionProperty;

			public readonly UbiValdazaProperty LeftMarginProperty;
			public readonly UbiValdazaProperty TopMarginProperty;
			public readonly UbiValdazaProperty RightMarginProperty;
			public readonly UbiValdazaProperty BottomMarginProperty;

			public readonly UbiValdazaProperty BgImageProperty;
			public readonly UbiValdazaProperty BgRepeatProperty;

			public readonly UbiValdazaProperty IsSubPageProperty;

			public readonly UbiValdazaProperty NeedSecureModeProperty;

			public readonly UbiValdazaProperty ExternalSourceProperty;
			public readonly UbiValdazaProperty PageNumberProperty;
			public readonly UbiValdazaProperty ShowPageNumberProperty;
			public readonly UbiValdazaProperty PageFormatProperty;
			public readonly UbiValdazaProperty PageOrientationProperty;
			public readonly UbiValdazaProperty ExternalPageNumberProperty;
			public readonly UbiValdazaProperty PageBreakProperty;

			public readonly UbiValdazaProperty FaviconProperty;
			public readonly UbiValdazaProperty AppleTouchIconProperty;

			public readonly UbiValdazaProperty OnLoadConditionProperty;
			
			// constructor
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) 
			{
				// Title is declared in PropExpression mode, as are onLoad, externalSource,
				// favicon, appleTouchIcon and onLoadCondition. These are the six settings backed
				// by parsed and compiled fields.
				this.TitleProperty = new UbiValdazaProperty(this, "title", "title", UbiString.DefaultDomain, ValdazaExpressionModeEnum.PropExpression );
				this.DescriptionProperty = new UbiValdazaProperty(this, "description", "description", UbiString.DefaultDomain);
				this.KeywordsProperty = new UbiValdazaProperty(this, "keywords", "keywords", UbiString.DefaultDomain);

				this.OnLoadProperty = new UbiValdazaProperty(this, "onLoad", "onload", UbiString.DefaultDomain, ValdazaExpressionModeEnum.PropExpression);
				this.OnLoadActionProperty = new UbiValdazaProperty(this, "onLoadAction", "onload_action", UbiString.DefaultDomain);

				this.LeftMarginProperty = new UbiValdazaProperty(this, "leftMargin", "leftMargin", UbiString.DefaultDomain);
				this.TopMarginProperty = new UbiValdazaProperty(this, "topMargin", "topMargin", UbiString.DefaultDomain);
				this.RightMarginProperty = new UbiValdazaProperty(this, "rightMargin", "rightMargin", UbiString.DefaultDomain);
				this.BottomMarginProperty = new UbiValdazaProperty(this, "bottomMargin", "bottomMargin", UbiString.DefaultDomain);

				this.BgImageProperty = new UbiValdazaProperty(this, "bgImage", "bgImage", UbiString.DefaultDomain);
				this.BgRepeatProperty = new UbiValdazaProperty(this, "bgRepeat", "bgRepeat", UbiString.DefaultDomain);

				// IsSubPage uses the string domain, although GetIsSubPage(ProgEvalContext)
				// evaluates its text as a boolean.
				this.IsSubPageProperty = new UbiValdazaProperty(this, "isSubPage", "subpage", UbiString.DefaultDomain);
				
				this.NeedSecureModeProperty = new UbiValdazaProperty(this, "needSecureMode", "needSecureMode", UbiBoolean.DefaultDomain);
				
				this.ExternalSourceProperty = new UbiValdazaProperty(this, "externalSource", "externalSource", UbiString.DefaultDomain, ValdazaExpressionModeEnum.PropExpression);
				// PageNumber and ExternalPageNumber use the Int32 domain, matching the
				// UbiInteger.Unbox reads on the element.
				this.PageNumberProperty = new UbiValdazaProperty(this, "pageNumber", "pageNumber", UbiInteger.Int32Domain);
				this.ShowPageNumberProperty = new UbiValdazaProperty(this, "showPageNumber", "showPageNumber", UbiBoolean.DefaultDomain);
				this.PageFormatProperty = new UbiValdazaProperty(this, "pageFormat", "pageFormat", UbiString.DefaultDomain);
                // The domain is built from the ValdazaOrientationEnum type, matching the nullable
                // PageOrientation property on the element.
                this.PageOrientationProperty = new UbiValdazaProperty(this, "pageOrientation", "pageOrientation", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaOrientationEnum), true));
				this.ExternalPageNumberProperty = new UbiValdazaProperty(this, "externalPageNumber", "externalPageNumber", UbiInteger.Int32Domain);
				this.PageBreakProperty = new UbiValdazaProperty(this, "pageBreak", "pageBreak", UbiBoolean.DefaultDomain);

				this.FaviconProperty = new UbiValdazaProperty(this, "favicon", "favicon", UbiString.DefaultDomain, ValdazaExpressionModeEnum.PropExpression);
				this.AppleTouchIconProperty = new UbiValdazaProperty(this, "appleTouchIcon", "appleTouchIcon", UbiString.DefaultDomain, ValdazaExpressionModeEnum.PropExpression);
				
				// OnLoadCondition is declared with the string domain, although its compiled
				// expression is evaluated as a boolean by GetOnLoadCondition.
				this.OnLoadConditionProperty = new UbiValdazaProperty(this, "onLoadCondition", "onload_condition", UbiString.DefaultDomain, ValdazaExpressionModeEnum.PropExpression);
			}
            // create an instance of object for this factory
            public override UbiSerializableObject CreateObject(object parent) { return new valdaza_page(parent); }
            // Use this factory in Valdaza editor
            public override bool IsEditEnabled { get { return true; } }
            // Is available
            public override bool IsAbstract { get { return false; } }
		}
		#endregion
	}
	#endregion
}

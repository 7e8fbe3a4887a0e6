/*
 * Base render element that carries a layout expression, export options and an Ajax refresh flag.
 * The layout is stored as the value Parse produces and is replaced by its compiled form in
 * CompileExpression. At evaluation time it becomes either an element held directly or a layout
 * resource looked up by the evaluated name, optionally swapped for the session's current variant.
 * The boolean options are stored as objects and read as false when unset. The nested Factory
 * declares a property descriptor for each option and refuses to build instances itself.
 */
namespace Valdaza.Kernel.Core.CoreElements
{
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Core.Server;
    using Valdera.Desktop.Design;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using System;
    using System.ComponentModel;
    using System.Web.UI;

    public abstract class ValdazaRenderContainerElement : ValdazaRenderActionElement
    {
        /// <summary>
        /// Holds whatever Parse returned for Layout, later the compiled expression; if it is
        /// already a ValdazaElement, GetLayoutResource returns it without evaluation.
        /// </summary>
        private object _layout;

        public ValdazaRenderContainerElement(Factory factory, object parent)
            : base(factory, parent)
        {
        }

        [Category("Layout")]
        public string Layout
        {
            // The getter formats the stored value back to text, so reading Layout does not
            // evaluate the expression.
            get { return Format(_layout); }
            set { _layout = Parse(value); }
        }

		public string GetLayout(ProgEvalContext evalCtx)
		{
			return GetStringValue(_layout, evalCtx);
		}

		[Category("BaseParameter"), TypeConverter(typeof(UbiBooleanConverter))]
		public object ExportToExcel { get; set; }
		/// <summary>
		/// An unset value counts as false, so export stays off unless the flag is explicitly set;
		/// any other value goes through UbiBoolean.Unbox.
		/// </summary>
		public bool GetExportToExcel()
		{
			if (ExportToExcel == null)
			{
				return false;
			}
			return UbiBoolean.Unbox(ExportToExcel);
		}

		[Category("BaseParameter"), TypeConverter(typeof(UbiBooleanConverter))]
		public object ExportToPdf { get; set; }
		/// <summary>
		/// Same null-as-false rule as GetExportToExcel.
		/// </summary>
		public bool GetExportToPdf()
		{
			if (ExportToPdf == null)
			{
				return false;
			}
			return UbiBoolean.Unbox(ExportToPdf);
		}

		[Category("BaseParameter"), TypeConverter(typeof(UbiBooleanConverter))]
		public object ExportOpenNewWindow { get; set; }
		/// <summary>
		/// Same null-as-false rule as GetExportToExcel.
		/// </summary>
		public bool GetExportOpenNewWindow()
		{
			if (ExportOpenNewWindow == null)
			{
				return false;
			}
			return UbiBoolean.Unbox(ExportOpenNewWindow);
		}

		[Category("BaseParameter"), Browsable(false)]
		public string ExportFormat { get; set; }
		public string GetExportFormat()
		{
			return ExportFormat;
		}

		[Category("BaseParameter"), TypeConverter(typeof(UbiNullEnumConverter)), Browsable(false)]
		public Nullable<ValdazaOrientationEnum> ExportOrientation { get; set; }
		public Nullable<ValdazaOrientationEnum> GetExportOrientation()
		{
			return ExportOrientation;
		}

		[Category("BaseParameter"), Browsable(false)]
		public string ExportZoom { get; set; }
		public string GetExportZoom()
		{
			return ExportZoom;
		}
		
		[Browsable(false)]
		public object AjaxAlwaysRefresh { get; set; }
		/// <summary>
		/// Null reads as false, so BeginRender registers nothing unless this flag is set.
		/// </summary>
		public bool GetAjaxAlwaysRefresh()
		{
			if (AjaxAlwaysRefresh == null)
			{
				return false;
			}
			return UbiBoolean.Unbox(AjaxAlwaysRefresh);
		}

		protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // The base expressions are compiled before the layout.
            base.CompileExpression(compileContext);
            // Overwriting _layout with the compiled result means every later GetStringValue call
            // evaluates the compiled form instead of the parsed one.
            _layout = Compile("ValdazaRenderContainerElement@layout", _layout, compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // The && short-circuits, so the layout expression is visited only when the base
            // propagation returns true.
            return base.PropagateOperationToExpression(operation, parameter)
                    && operation.ApplyTo(GetExpression(_layout), parameter);
        }

        /// <summary>
        /// Resolves the layout to an element. Example: if _layout evaluates to "Main", the compile
        /// context is asked for the layout resource named "Main"; with isoleBest true and a match
        /// found, the session's current variant of that resource is returned instead. With no
        /// match, null is returned and no variant lookup happens.
        /// </summary>
        public ValdazaElement GetLayoutResource(ProgEvalContext pEvalCtx, bool isoleBest)
        {
            if (_layout is ValdazaElement)
            {
                return (ValdazaElement)_layout;
            }
            // A layout that is not a ValdazaElement needs an evaluation context to produce its
            // name, so without one the result is null.
            if (pEvalCtx == null)
            {
                return null;
            }

            string processStructureName = GetStringValue(_layout, pEvalCtx);
            ValdazaResource elementGeneric = pEvalCtx.CompileContext.GetResource(ValdazaResourceStrings.LAYOUT_RESOURCE, processStructureName);
            ValdazaResource result = elementGeneric;

            if (isoleBest && elementGeneric != null)
            {
                result = (ValdazaResource)ValdazaSession.GetCurrentVariant(pEvalCtx.Session, elementGeneric);
            }

            return result;
        }

        /// <summary>
        /// Always requests the session variant by passing true.
        /// </summary>
        public ValdazaElement GetLayoutResource(RenderingContext ctx)
        {
            return GetLayoutResource(ctx.EvalContext, true);
        }

        /// <summary>
        /// Takes the session's own evaluation context and also passes true.
        /// </summary>
        public ValdazaElement GetLayoutResource(ValdazaSession session)
        {
            return GetLayoutResource(session.EvalContext, true);
        }

        public String GetLayoutSt(ProgEvalContext evalCtx)
        {
            return GetStringValue(_layout, evalCtx);
        }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
        {
            // Registration needs both Ajax support on the context and the flag; it is keyed by the
            // parent resource's name and this element's evaluated name or id. Rendering then
            // continues in the base class either way.
            if (ctx.AjaxSupport && GetAjaxAlwaysRefresh())
            {
                ctx.Session.AddAjaxAlwaysRefresh(this.ParentResource.Name, this.GetNameOrId(ctx.EvalContext));
            }

            return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
        }

        /// <summary>
        /// Shared descriptor for this type, registered with an empty tag name and prefix.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaRenderContainerElement", "", "", typeof(ValdazaRenderContainerElement));


		[GlobalizedObject("Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase")]
		public new class Factory : ValdazaRenderActionElement.Factory
        {
			public readonly UbiValdazaProperty LayoutProperty;
			public readonly UbiValdazaProperty ExportToExcelProperty;
			public readonly UbiValdazaProperty ExportToPdfProperty;
			public readonly UbiValdazaProperty ExportOpenNewWindowProperty;
			public readonly UbiValdazaProperty ExportFormatProperty;
			public readonly UbiValdazaProperty ExportOrientationProperty;
			public readonly UbiValdazaProperty ExportZoomProperty;
			public readonly UbiValdazaProperty AjaxAlwaysRefreshProperty;

			public Factory(string name, String valdazaTagName, String valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// Only the layout property is declared with Compile_Code mode, matching its
				// compilation in CompileExpression.
				LayoutProperty = new UbiValdazaProperty(this, "layout", "layout", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Compile_Code);
				ExportToExcelProperty = new UbiValdazaProperty(this, "exportToExcel", "exportToExcel", UbiBoolean.DefaultDomain);
				ExportToPdfProperty = new UbiValdazaProperty(this, "exportToPdf", "exportToPdf", UbiBoolean.DefaultDomain);
				ExportOpenNewWindowProperty = new UbiValdazaProperty(this, "exportOpenNewWindow", "exportOpenNewWindow", UbiBoolean.DefaultDomain); 
				ExportFormatProperty = new UbiValdazaProperty(this, "exportFormat", "exportFormat", UbiString.DefaultDomain); 
				ExportOrientationProperty = new UbiValdazaProperty(this, "exportOrientation", "exportOrientation", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaOrientationEnum), true)); 
				ExportZoomProperty = new UbiValdazaProperty(this, "exportZoom", "exportZoom", UbiString.DefaultDomain); 
				AjaxAlwaysRefreshProperty = new UbiValdazaProperty(this, "ajaxAlwaysRefresh", "ajaxAlwaysRefresh", UbiBoolean.DefaultDomain);  
            }

			/// <summary>
			/// Marked abstract, together with CreateObject throwing, so instances come only from
			/// subclass factories.
			/// </summary>
			public override bool IsAbstract
			{
				get { return true; }
			}

			public override bool IsEditEnabled
			{
				get { return false; }
			}

			public override UbiSerializableObject CreateObject(object parent)
			{
				// Always throws; a subclass factory must override this to create objects.
				throw new UbiException(" class");
			}
		}
    }
}

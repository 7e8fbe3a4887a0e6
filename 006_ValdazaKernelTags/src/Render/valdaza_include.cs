using System;
using System.ComponentModel;
using System.Drawing.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Tags.Enum;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Connector;
using Sage.Shared.Core;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Valdaza representation of a non existing valdaza-include element
    /// </summary>
	public sealed class valdaza_include : ValdazaRenderChainedElement
    {
        /// <summary>
        /// This property contains the core object that creates valdaza_include objects
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_include", "include", "valdaza-render", typeof(valdaza_include));

        /// <summary>
        /// @return element factory -> actual type
        /// </summary>
        /// <param name="parent">parent element, for resource: valdaza server, not null</param>
        public valdaza_include(Object parent) : base((Factory)FACTORY, parent)
        {
        }

        #region Category Design 

        [Browsable(false)]
        [Category("Design")]
        [TypeConverter(typeof(Valdera.Desktop.Design.UbiBooleanConverter))]
        public Object DesignTimeApplyFilter { get; set; }

        /// <summary>
        /// Evaluate the property designTimeApplyFilter
        /// </summary>
        public Boolean GetDesignTimeApplyFilter()
        {
            // An unset design-time filter counts as false; any other value is unboxed with
            // UbiBoolean.
            if (DesignTimeApplyFilter == null)
            {
                return false;
            }
            return UbiBoolean.Unbox(DesignTimeApplyFilter);
        }

        [Browsable(false)]
        public String SubDevice { get; set; }

        [Browsable(false)]
        public ValdazaIncludeModeEnum? IncludeMode { get; set; }
        public ValdazaIncludeModeEnum? GetIncludeMode()
        {
            // A missing include mode falls back to STANDARD, so callers never receive null from
            // this method even though the return type is nullable.
            if (IncludeMode == null)
            {
                return ValdazaIncludeModeEnum.STANDARD;
            }
            return IncludeMode;
        }
        #endregion

        #region Expression
        /// <summary>
        /// Compiles all expression attached to this component
        /// </summary>
        /// <param name="compileContext">the compilation context</param>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
        }

        /// <summary>
        /// Propagates params to expressions of this component (to the root resource for structured context)
        /// </summary>
        /// <param name="operation">operation</param>
        /// <param name="parameter">parameter</param>
        /// <returns>operation result</returns>
        public override Boolean PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return base.PropagateOperationToExpression(operation, parameter);
        }

        #endregion

        #region render

        /// <summary>
        /// Renders the the element and associated component containment (all tags level). Called when the render is about to start.
        /// </summary>
        /// <param name="ctx">current rendering context</param>
        /// <param name="elm">device element</param>
        /// <param name="hostControl">host control for this element</param>
        /// <param name="parentHostContainer">parent host container</param>
        /// <param name="contextChange">true if this is a context change (context changed for sub.../valdaza-data)</param>
        /// <returns>ValdazaRenderResult.RENDER_OK for normal processing</returns>
        public override ValdazaRenderResult BeginRender(
                RenderingContext ctx,
                DeviceElement elm,
                HostControl hostControl,
                HostContainer parentHostContainer,
                bool contextChange
            )
        {
            var page = (valdaza_page)GetResource(ctx);
            // A missing page is an error only when a resource name was actually given; an empty
            // name or the literal text "null" renders nothing and returns RENDER_OK.
            if (page == null)
            {
                var resource = GetResourceSt(ctx.EvalContext);
                if (!String.IsNullOrEmpty(resource) && !"null".Equals(resource))
                {
                    throw new UbiException(UbiString.Format(RenderLocalizedStringsBase.ERR_PAGE_NOT_FOUND, GetResourceSt(ctx.EvalContext)));
                }
                return ValdazaRenderResult.RENDER_OK;
            }
            if (!String.IsNullOrEmpty(SubDevice))
            {
                var session = ctx.Session;
                var valdazaCnx = ctx.ValdazaConnector;

                // The "aspnet" sub-device renders the page on the current context with no pushed
                // session context, and it restores only the connector device. ctx.DeviceName stays
                // set to the sub-device after this branch.
                if ("aspnet".Equals(SubDevice))
                {
                    // The connector device is saved before switching so it can be restored after
                    // RenderMainResource.
                    var root_device = valdazaCnx.Device;
                    valdazaCnx.Device = SubDevice;
                    ctx.DeviceName = SubDevice;
                    ctx.RenderEngine.RenderMainResource(ctx, page);
                    valdazaCnx.Device = root_device;
                    return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
                }
                // Every other sub-device gets its own session context. The finally block pops it
                // and clears SubRenderMode even when rendering throws.
                session.PushContext();
                try
                {
                    // Device capabilities must be loaded before the sub-device context is
                    // initialised, and the rendering context is read only after that
                    // initialisation.
                    session.LoadDeviceCaps(SubDevice);
                    session.InitSubDeviceContext(SubDevice);
                    var ctx2 = session.RenderingContext;
                    var old_device_name = valdazaCnx.Device;
                    valdazaCnx.Device = SubDevice;
                    valdazaCnx.SubRenderMode = true;
                    ctx2.BeginRender();
                    ctx2.RenderEngine.RenderMainResource(ctx2, page);
                    ctx2.EndRender();
                    // The sub-render's canvas is flushed to the connector and the connector is
                    // closed before the device name is restored.
                    ctx2.Canvas.Flush(valdazaCnx);
                    valdazaCnx.Close();
                    valdazaCnx.Device = old_device_name;
                    return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
                }
                catch (Exception e)
                {
                    // Any failure in the sub-render, including one from the base BeginRender, is
                    // wrapped in this single message. Note that the connector device is not
                    // restored on this path.
                    throw new UbiException(e, "error while allocating subcontext");
                }
                finally
                {
                    valdazaCnx.SubRenderMode = false;
                    session.PopContext();
                }
            }
            // In the normal path the base render runs before the page, so the included content is
            // emitted after this element's own start.
            base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);

            if (GetIncludeMode() == ValdazaIncludeModeEnum.STANDARD)
            {
                // STANDARD mode renders the page inline as an element under the parent host
                // container; any other mode renders it as the main resource.
                ctx.RenderEngine.RenderElement(ctx, page, false, null, parentHostContainer, false);
            }
            else
            {
                ctx.RenderEngine.RenderMainResource(ctx, page);
            }
            return ValdazaRenderResult.RENDER_OK;
        }

        /// <summary>
        /// Renders the the element and associated component containment (all tags level). Called after the last rendered children.
        /// </summary>
        /// <param name="ctx">current rendering context</param>
        /// <param name="elm">device element</param>
        /// <param name="hostControl">host control for this element</param>
        /// <param name="parentHostContainer">parent host container</param>
        /// <returns>ValdazaRenderResult.RENDER_OK for normal processing</returns>
        public override ValdazaRenderResult EndRender(
                RenderingContext ctx,
                DeviceElement elm,
                HostControl hostControl,
                HostContainer parentHostContainer
            )
        {
            return base.EndRender(ctx, elm, hostControl, parentHostContainer);
        }

        /// <summary>
        ///  Renders the the element and associated component containment (all tags level). Called by refresh.
        /// </summary>
        /// <param name="ctx">current rendering context</param>
        /// <param name="elm">device element</param>
        /// <param name="hostControl">host control for this element</param>
        /// <param name="parentHostContainer">parent host container</param>
        /// <param name="firstRefresh">indicates if this is the first refresh with this object</param>
        /// <returns>ValdazaRenderResult.RENDER_OK normal processing, render result otherwise</returns>
        public override ValdazaRenderElement BeginRefresh(
            RenderingContext ctx,
            DeviceElement elm,
            HostControl hostControl,
            HostContainer parentHostContainer,
            Boolean firstRefresh
            )
        {
            // page is cast from GetResource; a missing page takes the full render path below.
            var page = (valdaza_page)GetResource(ctx);
            // When no host control is needed, or on the first refresh, this element handles the
            // refresh itself; the page is not touched.
            if (!ctx.NeedHostControl())
            {
                return this;
            } // if first render
            if (firstRefresh)
            {
                return this;
            }
            if (GetIncludeMode() == ValdazaIncludeModeEnum.STANDARD && page != null)
            {
                // In STANDARD mode the refresh is delegated to the included page, and the page is
                // returned as the element that continues the refresh.
                page.BeginRefresh(ctx, elm, hostControl, parentHostContainer, firstRefresh);
                return page;
            }
            else
            {
                // Other modes, or a missing page, re-run the full render with contextChange set
                // to true and return null.
                BeginRender(ctx, elm, hostControl, parentHostContainer, true);
                return null;
            }
        }

        /// <summary>
        ///  Renders the the element and associated component containment (all tags level). Called by refresh after rendering last children.
        /// </summary>
        /// <param name="ctx">current rendering context</param>
        /// <param name="elm">device element</param>
        /// <param name="hostControl">host control for this element</param>
        /// <param name="parentHostContainer">parent host container</param>
        /// <param name="firstRefresh">indicates if this is the first refresh with this object</param>
        /// <returns>ValdazaRenderResult.RENDER_OK normal processing, render result otherwise</returns>
        public override ValdazaRenderElement EndRefresh(
                    RenderingContext ctx,
                    DeviceElement elm,
                    HostControl hostControl,
                    HostContainer parentHostContainer,
                    Boolean firstRefresh
            )
        {
            var page = (valdaza_page)GetResource(ctx);
            if (!ctx.NeedHostControl())
            {
                return this;
            } // if first render
            if (firstRefresh)
            {
                return this;
            }
            if (GetIncludeMode() == ValdazaIncludeModeEnum.STANDARD && page != null)
            {
                // This mirrors BeginRefresh: the page ends its own refresh in STANDARD mode, and
                // any other mode, or a missing page, runs EndRender.
                page.EndRefresh(ctx, elm, hostControl, parentHostContainer, firstRefresh);
                return page;
            }
            else
            {
                EndRender(ctx, elm, hostControl, parentHostContainer);
                return null;
            }
        }

        /// <summary>
        /// Resource type width that can be reference with that element
        /// </summary>
        public override String SubResourceType
        {
            get
            {
                // Only page resources can be referenced by this tag, which is why GetResource
                // results are cast to valdaza_page.
                return ValdazaResourceStrings.PAGE_RESOURCE;
            }
        }

        public override bool isIgnoreChildAtDesignTime()
        {
            return false;
        }

        public override bool DirectRefresh()
        {
            return true;
        }

        #endregion

        #region factory

        /// <summary>
        /// This class is a core object that ensure the management of valdaza_include valdaza tag
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderChainedElement.Factory
        {
            public readonly UbiValdazaProperty DesignTimeApplyFilterProperty;
            public readonly UbiValdazaProperty SubDeviceProperty;
            public readonly UbiValdazaProperty IncludeModeProperty;

            /// <summary>
            /// Constructs the valdaza_include factory
            /// </summary>
            /// <param name="name">aliased core name</param>
            /// <param name="valdazaTagName">valdaza tag name</param>
            /// <param name="valdazaTagPrefix">valdaza tag prefix</param>
            /// <param name="tp">valdaza tag type</param>
            public Factory(String name, String valdazaTagName, String valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                DesignTimeApplyFilterProperty = new UbiValdazaProperty(this, "designTimeApplyFilter", "designTimeApplyFilter", UbiBoolean.DefaultDomain);
                SubDeviceProperty = new UbiValdazaProperty(this, "subDevice", "subDevice", UbiString.DefaultDomain);
                IncludeModeProperty = new UbiValdazaProperty(this, "includeMode", "includeMode", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaIncludeModeEnum), true));
            }

            /// <summary>
            /// The factory is able to create a valdaza_include instance
            /// </summary>
            /// <returns>valdaza_include</returns>
            public override UbiSerializableObject CreateObject(Object parent)
            {
                return new valdaza_include(parent);
            }

            public override bool IsEditEnabled
            {
                get
                {
                    return true;
                }
            }

            public override bool IsAbstract
            {
                get
                {
                    return false;
                }
            }
        }

        #endregion

    }
}

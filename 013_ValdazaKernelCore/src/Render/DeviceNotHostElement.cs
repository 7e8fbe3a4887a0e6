using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreInterface;

namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// This class has the job to manage the creation of now specific components to view 
    /// the display when it not uses visual objects
    /// </summary>
    public abstract class DeviceNotHostElement : DeviceElement
    {
        /// <summary>
        /// Short form for devices that build no visual object, so it takes no host control or
        /// container.
        /// </summary>
        public abstract ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm);
        public abstract ValdazaRenderResult EndRender(RenderingContext ctx, ValdazaRenderElement elm);
        public abstract ValdazaRenderResult RenderChild(RenderingContext ctx, ValdazaRenderElement elm);

        /// <summary>
        /// no use here
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="elm"></param>
        /// <param name="parentHostContainer"></param>
        /// <param name="contextChange"></param>
        /// <returns></returns>
        public override HostControl InitHostElement(RenderingContext ctx, string id, 
            ValdazaRenderElement elm, HostContainer parentHostContainer, bool contextChange)
        {
            // Produces no host control, so callers must accept null for this kind of element.
            return null;
        }

        /// <summary>
        /// no use here
        /// </summary>
        /// <param name="hostControl"></param>
        /// <param name="val"></param>
        public override void SetObjVisibility(HostControl hostControl, bool val)
        {
        }

        /// <summary>
        /// no use here
        /// </summary>
        /// <param name="parentHostContainer"></param>
        /// <param name="hostControl"></param>
        public override void AttachChildObj(HostContainer parentHostContainer, HostControl hostControl)
        {
        }

        /// <summary>
        /// Drops the host control, parent container and contextChange flag, then forwards to the
        /// short form.
        /// </summary>
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm, 
            HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
        {
            return BeginRender(ctx, elm);
        }

        /// <summary>
        /// Forwards to the short form, ignoring the host arguments.
        /// </summary>
        public override ValdazaRenderResult EndRender(RenderingContext ctx, ValdazaRenderElement elm,
            HostControl hostControl, HostContainer parentHostContainer)
        {
            return EndRender(ctx, elm);
        }

        /// <summary>
        /// Forwards to the short form, ignoring the host arguments.
        /// </summary>
        public override ValdazaRenderResult RenderChild(RenderingContext ctx, ValdazaRenderElement elm,
            HostControl hostControl, HostContainer parentHostContainer)
        {
            return RenderChild(ctx, elm);
        }

        /// <summary>
        /// Does nothing, because these elements own no visual object to refresh.
        /// </summary>
        public override void BeginRefresh(RenderingContext ctx, ValdazaRenderElement elm,
            HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh)
        {
        }

        public override void EndRefresh(RenderingContext ctx, ValdazaRenderElement elm,
            HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh)
        {
        }
    }
}

using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// Device layout manager called by the render engine around each element and each container
    /// section. BeginElementRendering returns an ILayoutManagerRetCodeEnum code: RET_DEFAULT lets
    /// the engine render the element itself.
    /// </summary>
    public interface ILayoutManager
    {
        /// <summary>Called before an element is rendered; returns a ILayoutManagerRetCodeEnum code.</summary>
        int BeginElementRendering(RenderingContext ctx, ValdazaRenderElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender);

        /// <summary>Called after an element is rendered.</summary>
        void EndElementRendering(RenderingContext ctx, ValdazaRenderElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender);

        /// <summary>Called when a container element starts.</summary>
        void BeginSection(RenderingContext ctx, ValdazaRenderContainerElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender);

        /// <summary>Called when a container element ends.</summary>
        void EndSection(RenderingContext ctx, ValdazaRenderContainerElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender);
    }
}

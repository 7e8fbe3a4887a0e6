using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// This class has the job to manage the creation of specific components to view into a specific device
    /// </summary>
    public abstract class DeviceElement
    {
        /// <summary>
        /// Starts rendering elm; contextChange tells the device whether the rendering context has
        /// changed since the last pass.
        /// </summary>
        public abstract ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm,
            HostControl hostControl, HostContainer parentHostContainer, bool contextChange);
        /// <summary>
        /// Closes the rendering of elm after its children have been rendered.
        /// </summary>
        public abstract ValdazaRenderResult EndRender(RenderingContext ctx, ValdazaRenderElement elm,
            HostControl hostControl, HostContainer parentHostContainer);
        /// <summary>
        /// Renders a child of elm within the given host control and parent container.
        /// </summary>
        public abstract ValdazaRenderResult RenderChild(RenderingContext ctx, ValdazaRenderElement elm,
            HostControl hostControl, HostContainer parentHostContainer);
        /// <summary>
        /// Starts refreshing an already built element; firstRefresh marks the first refresh after
        /// creation.
        /// </summary>
        public abstract void BeginRefresh(RenderingContext ctx, ValdazaRenderElement elm,
            HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh);
        /// <summary>
        /// Ends the refresh started by BeginRefresh, with the same firstRefresh flag.
        /// </summary>
        public abstract void EndRefresh(RenderingContext ctx, ValdazaRenderElement elm,
            HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh);

        /// <summary>
        /// base method: prepare the construction of the view display component for the current device
        /// </summary>
        /// <param name="ctx">current context</param>
        /// <param name="elm">target element</param>
        /// <param name="parentHostContainer">The parent host container object</param>
        /// <param name="contextChange">informes when context change</param>
        /// <returns></returns>
        public abstract HostControl InitHostElement(RenderingContext ctx, string id, 
            ValdazaRenderElement elm, HostContainer parentHostContainer, bool contextChange);

        /// <summary>
        /// base method: add object in collection of childs object
        /// </summary>
        /// <param name="parentHostContainer">The parent host container object</param>
        /// <param name="hostControl">The new child host control</param>
        public abstract void AttachChildObj(HostContainer parentHostContainer, HostControl hostControl);

        /// <summary>
        /// base method: set visible propertie
        /// </summary>
        /// <param name="hostControl">Target host container object</param>
        /// <param name="val">new value</param>
        public abstract void SetObjVisibility(HostControl hostControl, bool val);
    }
}

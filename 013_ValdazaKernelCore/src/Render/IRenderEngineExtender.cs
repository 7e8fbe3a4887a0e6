using Valdaza.Kernel.Core.CoreInterface;

namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// the render engine extend elements are used to extend the RenderEngine functionality
    /// </summary>
    public abstract class IRenderEngineExtender : IEngineExtender
    {
        /// <summary>
        /// handle clear host control childs
        /// </summary>
        /// <param name="hostControl">HostControl target </param>
        public abstract void ClearHostControlChilds(HostControl hostControl);

        /// <summary>
        /// handle end process elements into the top host container 
        /// </summary>
        /// <param name="hostContainer"> target host container</param>
        public abstract void InvalidateTopHostContainer(HostContainer hostContainer);
	}
}

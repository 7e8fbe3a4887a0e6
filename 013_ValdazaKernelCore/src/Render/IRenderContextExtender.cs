using Valdaza.Kernel.Core.CoreInterface;

namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// the render context extend elements are used to extend the JSBinding, PostBandBinding functionality
    /// </summary>
    public abstract class IRenderContextExtender : IEngineExtender
    {
        /// <summary>
        /// called to reset all the data
        /// </summary>
        public abstract void Reset();

		/// <summary>
		/// called at the beggining of the render process
		/// </summary>
		public abstract void BeginRender();

		/// <summary>
		/// called at the end of the render process
		/// </summary>
		public abstract void EndRender();
    }
}

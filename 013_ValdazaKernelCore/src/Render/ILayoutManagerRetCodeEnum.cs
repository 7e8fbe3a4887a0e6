namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// Reserved for future use
    /// </summary>
    public class ILayoutManagerRetCodeEnum
    {
        /// <summary>
		/// Return code for layout (a bit like enum)
		/// Normal exit
		/// </summary>
		public static readonly int RET_DEFAULT = 0;

		/// <summary>
        /// Return code for layout (a bit like enum)
        /// Stop the render process and return this value to all the tree... 
		/// </summary>
		public static readonly int RET_STOP_RENDER = 1;	
	}
}

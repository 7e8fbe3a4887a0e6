namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// This is class used to entwine the logical element position into the code
    /// </summary>
    public class Position
    {
        /// <summary>
        /// Tells whether the logical position has been resolved.
        /// </summary>
        public bool IsResolve { get; set; }
        public string Action { get; set; }
    }
}

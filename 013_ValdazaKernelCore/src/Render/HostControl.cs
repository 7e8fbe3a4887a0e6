namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// This class is used to provide container class information about the visual object
    /// </summary>
    public class HostControl
    {
        public HostControl(string id)
        {
            // Id is the key under which a parent HostContainer stores this control.
            this.Id = id;
        }

        public virtual object HostControlAcc { get; set; }
        public string Id { get; set; }

        /// <summary>
        /// Defaults to false, meaning the control is normally added to its parent.
        /// </summary>
        public bool IgnoreAddChild { get; set; } = false;
    }
}

/*
 * A node in a tree of host controls: it keeps the parent given at construction and builds a table
 * of child controls keyed by Id on the first add. Setting HostControlAcc copies the same object
 * into HostParentControlAcc. Lookups and removals on a container with no children return null or
 * do nothing.
 */
using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// This class is used to provide container class information about the visual object
    /// </summary>
    public class HostContainer : HostControl
    {
        /// <summary>
        /// Stays null until the first AddChilds call, so each reader checks for null first.
        /// </summary>
        private UbiHashtable _childsControls = null;
        public int Version { get; set; } = -1;
        
		public HostContainer(HostContainer parentHostContainer, string id) : base(id)
        {
            Parent = parentHostContainer;
        }

        /// <summary>
        /// intermediary accessor to avoid messing with other parties in API contracts
        /// </summary>
        public object HostParentControlAcc { get; set; }
        public override object HostControlAcc
        {
            get { return base.HostControlAcc; }
            set
            {
                base.HostControlAcc = value;
                // Keeps both accessors equal after each assignment through this setter.
                this.HostParentControlAcc = value;
            }
        }

        public bool ShouldGrow { get; set; }

        public void AddChilds(HostControl hostControl)
        {
            if (this._childsControls == null)
                this._childsControls = new UbiHashtable();

            // A null hostControl throws here when its Id is read.
            this._childsControls.Add(hostControl.Id, hostControl);
        }

        public HostControl GetChild(string id)
        {
            if (this._childsControls == null)
                return null;

            return (HostControl)this._childsControls[id];
        }

        public void RemoveChild(string id)
        {
            if (this._childsControls != null)
                this._childsControls.Remove(id);
        }

        public void ClearAllChilds()
        {
            if (this._childsControls != null)
                this._childsControls.Clear();
        }

        /// <summary>
        /// Get-only, so the parent given to the constructor cannot be replaced later.
        /// </summary>
        public HostContainer Parent { get; } = null;
    }
}

/*
 * Carries the selected tab through the session; ValdazaStripMenuExtState.Init copies SelectNode
 * into SelectTab when Source matches the widget.
 */
using Valdaza.Kernel.Core.Server;

namespace Valdaza.Kernel.Tags.Menu.Helpers
{
    public class ValdazaSubSessionStateTabStripModContext : ValdazaSubSessionStateModContext 
	{
		public override bool MayChained()
		{
			return false;
		}

        public string SelectNode { get; set; }

        #region Editor Service

        public override bool CanSimplify
        {
            get { return true; }
        }

        #endregion
	}
}

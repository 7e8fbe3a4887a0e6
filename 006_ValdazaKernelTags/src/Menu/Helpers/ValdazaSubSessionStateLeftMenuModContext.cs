/*
 * Carries one left-menu click through the session: the selected node and whether to skip
 * rendering, read by ValdazaLeftMenuExtState.Init after matching Source.
 */
using Valdaza.Kernel.Core.Server;

namespace Valdaza.Kernel.Tags.Menu.Helpers
{
    public class ValdazaSubSessionStateLeftMenuModContext : ValdazaSubSessionStateModContext 
	{
		public override bool MayChained()
		{
			return false;
		}

        public bool NoRender { get; set; }

        public string SelectNode { get; set; }
        
        #region Editor Service

        public override bool CanSimplify
        {
            get { return true; }
        }

        #endregion
	}
}

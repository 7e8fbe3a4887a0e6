/*
 * Carries paper names for ValdazaGroupState.Init; a property left null means that value is not
 * changed.
 */
using Valdaza.Kernel.Core.Server;

namespace Valdaza.Kernel.Tags.Publications.State
{
	public class ValdazaSubSessionStateGroupModContext : ValdazaSubSessionStateModContext
	{
		public ValdazaSubSessionStateGroupModContext()
		{
		}

		public string CurrentPaper { get; set; } 

	    public string DefaultPaper { get; set; } 
	}
}

/*
 * Carries the heading name that ValdazaPaperState.Init copies; null leaves the paper state's
 * heading as it was.
 */
using Valdaza.Kernel.Core.Server;

namespace Valdaza.Kernel.Tags.Publications.State
{
	public class ValdazaSubSessionStatePaperModContext : ValdazaSubSessionStateModContext
	{
		public ValdazaSubSessionStatePaperModContext()
		{
		}

		public string CurrentHeading { get; set; }
	}
}

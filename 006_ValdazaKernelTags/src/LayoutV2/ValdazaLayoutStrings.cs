/*
 * Concrete subclass of ValdazaLayoutStringsBase with a parameterless constructor and no members of
 * its own.
 */
using Sage.Shared.Core;

namespace Valdaza.Kernel.Tags.LayoutV2
{
	public class ValdazaLayoutStrings : ValdazaLayoutStringsBase
	{
		public ValdazaLayoutStrings()
		{
		}
	}
}

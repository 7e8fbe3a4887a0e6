/*
 * Declares an empty class with no members, state or behaviour.
 */
namespace Valdaza.Kernel.Tags.LayoutV2.Helpers {
	public class ValdazaRegionstring {
	}
}

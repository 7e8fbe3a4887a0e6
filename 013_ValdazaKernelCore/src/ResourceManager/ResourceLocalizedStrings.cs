namespace Valdaza.Kernel.Core.ResourceManager
{
	/// <summary>
	/// Returns strongly typed strings from the ResourceLocalizedStrings resources.
	/// </summary>
	internal class ResourceLocalizedStrings : ResourceLocalizedStringsBase
	{
		/// <summary>
		/// Adds no members; every string property is inherited from the base class.
		/// </summary>
		public ResourceLocalizedStrings()
			: base()
		{ }
	}
}

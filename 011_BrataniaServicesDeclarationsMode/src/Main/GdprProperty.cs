/*
 * Pairs a property with a GDPR level in fields that the constructor sets once and nothing changes
 * afterwards.
 */
using Valdera.Kernel.Meta;

namespace Bratania.Services.Declarations.Model.Main
{
	public class GdprProperty
	{
		public readonly UbiProperty Property;
		public readonly GdprLevel Level;
		public GdprProperty(UbiProperty property, GdprLevel level)
		{
			Property = property;
			Level = level;
		}
	}
}

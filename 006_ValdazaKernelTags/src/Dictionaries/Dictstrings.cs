/*
 * Holds the shared attribute-name string constants for dictionary elements.
 */
namespace Valdaza.Kernel.Tags.Dictionaries {
	public sealed class Dictstrings {
		public static readonly string ATTR_VALUE = "value";
		public static readonly string ATTR_TYPE = "type";
		public static readonly string ATTR_CHOICE = "choice";
	}
}

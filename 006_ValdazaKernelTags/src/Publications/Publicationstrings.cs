/*
 * Shared string constants for publication tag names, attribute names and content kinds.
 */
namespace Valdaza.Kernel.Tags.Publications
{
	public sealed class Publicationstrings
	{
		public Publicationstrings()
		{
		}

		/// <summary>
		/// The node names below are built by prefixing this value, so GROUP_NODE reads
		/// "valdaza-publication:group"; changing it renames every composed node.
		/// </summary>
		public static readonly string PUBLICATION_RESOURCE_PREFIX = "valdaza-publication:";

		/// <summary>
		/// Same text as the unprefixed alias that PublicationsTagsPackage.Init gives the
		/// publication tag.
		/// </summary>
		public static readonly string RESOURCE_TYPE_PUBLICATION = "publication";

		public static readonly string GROUP_NODE = PUBLICATION_RESOURCE_PREFIX + "group";

		public static readonly string PUBLICATION_NODE = PUBLICATION_RESOURCE_PREFIX + "paper";

		public static readonly string HEADINGS_NODE = PUBLICATION_RESOURCE_PREFIX + "headings";

		public static readonly string FRAME_NODE = PUBLICATION_RESOURCE_PREFIX + "group";

		public static readonly string ATTR_ID = "id";

		public static readonly string ATTR_NAME = "name";

		public static readonly string ATTR_DESCRIPTION = "description";

		public static readonly string ATTR_MESSAGE = "message";

		public static readonly string ATTR_COMMANDGROUP = "commandgroup";

		public static readonly string ATTR_STATICLAYOUT = "staticlayout";

		public static readonly string ATTR_CONTENTTYPE = "contenttype";

		/// <summary>
		/// Position and stacking each have a long and a short attribute name: left/x, top/y and
		/// zindex/z.
		/// </summary>
		public static readonly string ATTR_LEFT = "left";

		public static readonly string ATTR_X = "x";

		public static readonly string ATTR_TOP = "top";

		public static readonly string ATTR_Y = "y";

		public static readonly string ATTR_ZINDEX = "zindex";

		public static readonly string ATTR_Z = "z";

		public static readonly string ATTR_WIDTH = "width";

		public static readonly string ATTR_HEIGHT = "height";

		public static readonly string ATTR_BORDERSIZE = "bordersize";

		public static readonly string ATTR_BORDERCOLOR = "bordercolor";

		public static readonly string ATTR_TITLEBAR = "titlebar";

		public static readonly string ATTR_TITLEBARCOLOR = "titlebarcolor";

		public static readonly string ATTR_BACKGROUNDCOLOR = "backgroundcolor";

		/// <summary>
		/// Differs from ATTR_CONTENTTYPE only in letter case, so the two are distinct only under
		/// case-sensitive comparison.
		/// </summary>
		public static readonly string ATTR_CONTENT_TYPE = "contentType";

		public static readonly string ATTR_RESOURCE = "resource";

		/// <summary>
		/// Content kind values, kept separate from the attribute names above.
		/// </summary>
		public static readonly string CONTENT_HTML = "html";

		public static readonly string CONTENT_VALDAZA = "valdaza";
	}
}

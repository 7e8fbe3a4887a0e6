/*
 * Keeps the string constants that menu code matches against: style names for each menu rendering
 * and the attribute names of an option.
 */
namespace Valdaza.Kernel.Tags.Menu.Helpers
{
	
	public sealed class MenuStrings
	{
		public MenuStrings(){}
		/// <summary>
		/// These are static readonly rather than const, so they are not compile-time constants and
		/// cannot serve as switch case labels.
		/// </summary>
		public static readonly string STYLE_OPTIONBAR	= "optionbar";
		public static readonly string STYLE_DEBUGMENU	= "debugmenu";
		public static readonly string STYLE_TOPMENU		= "topmenu";
		public static readonly string STYLE_LEFTMENU	= "leftmenu";
		public static readonly string STYLE_TABSTRIP	= "tabstrip";
		public static readonly string STYLE_OPTIONMENU	= "optionmenu";
		public static readonly string STYLE_TREEVIEW	= "treeview";
		/// <summary>
		/// These attribute names match the property names that ValdazaOption.Factory registers.
		/// </summary>
		public static readonly string ATTR_ISOPEN		= "isOpen";
		public static readonly string ATTR_PROMPT		= "prompt";
		public static readonly string ATTR_IMAGE		= "image";
		public static readonly string ATTR_DESTINATION	= "destination";
		public static readonly string ATTR_ACTION		= "action";
		public static readonly string ATTR_TARGET		= "target";
		public static readonly string ATTR_ONCLICK		= "onclick";
		public static readonly string ATTR_TOOLTIP		= "tooltip";
}

}

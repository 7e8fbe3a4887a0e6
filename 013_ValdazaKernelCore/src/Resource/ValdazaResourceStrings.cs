/*
 * Holds the shared strings of the resource code. It has the location prefixes, which
 * ValdazaResourceLocator tests in the order file, inline, url, app, internal. It also has
 * attribute and tag names, a package, resource name, tag prefix and class prefix for each tag
 * kind, and the property names that ValdazaResourceDescriptor.GetProperties reads. Every field is
 * public static and not readonly, so assigning one changes the value seen by all code that reads
 * it.
 */
namespace Valdaza.Kernel.Core.Resource
{
  public sealed  class ValdazaResourceStrings
	{
      /// <summary>
      /// The class declares only static fields, so an instance carries no state.
      /// </summary>
      public ValdazaResourceStrings()
		{
		}

    public static string DEFAULT_LANGUAGE = null;
      

    public static string DEFAULT_VERSION = "1.0";


    /// <summary>
    /// Differs from RESOURCE_PREFIX_SHORT only by the trailing colon.
    /// </summary>
    public static string RESOURCE_PREFIX = "valdaza-resource:";
    public static string RESOURCE_PREFIX_SHORT = "valdaza-resource";
    public static string MAIN_TAG = "resources";
    public static string VALDAZA_PREFIX = "valdaza-";


    /// <summary>
    /// Location prefixes keep their trailing colon. The locator removes Location.Length characters,
    /// so the colon goes too: "inline:x" leaves "x".
    /// </summary>
    public static string RESOURCE_INLINE = "inline:";

    /// <summary>
    /// The locator's constructor first sets Location to this value, then replaces it with the
    /// result of GetResourceLocation, or with null when the name is null.
    /// </summary>
    public static string RESOURCE_INTERNAL = "internal:";

    public static string RESOURCE_FILE = "file:";

    public static string RESOURCE_URL = "url:";


    public static string RESOURCE_APP = "app:";

    public static string ATTR_LANGUAGE = "language";
    public static string ATTR_DEVICE = "device";
    public static string ATTR_VERSION = "version";
    public static string ATTR_RESOURCE = "resource";
    public static string ATTR_VALUE = "value";
    public static string ATTR_ID = "id";
    public static string ATTR_NAME = "name";
    public static string RESOURCE_INCLUDE = "include";

    public static string ATTR_FILE = "file";

    public static string ATTR_THEME_NAME = "themeName";

    public static string ATTR_THEME_COLOR = "themeColor";




    /// <summary>
    /// Each tag kind below has a package, a resource name, a tag prefix and a class prefix. Most
    /// tag prefixes are "valdaza-" plus the resource name. The exceptions are page, which uses
    /// "valdaza-render" and the class prefix "valdaza_", and datasourceext, which uses
    /// "valdaza-ext-datasource".
    /// </summary>
    public static string PAGE_PACKAGE = "Valdaza.Kernel.Tags.Render";
    public static string PAGE_RESOURCE = "page";
    public static string PAGE_RESOURCE_PREFIX = "valdaza-render";
    public static string PAGE_CLASS_PREFIX = "valdaza_";


    /// <summary>
    /// An extra device value that belongs to the page group.
    /// </summary>
    public static string PAGE_DEVICE="generic";


    public static string PROG_PACKAGE = "Valdaza.Kernel.Tags.Progs";
    public static string PROG_RESOURCE = "prog";
    public static string PROG_RESOURCE_PREFIX = "valdaza-prog";
    public static string PROG_CLASS_PREFIX = "Valdaza";



    public static string LIST_PACKAGE = "Valdaza.Kernel.Tags.List";
    public static string LIST_RESOURCE = "list";
    public static string LIST_RESOURCE_PREFIX = "valdaza-list";
    public static string LIST_CLASS_PREFIX = "Valdaza";


    public static string STYLE_PACKAGE = "Valdaza.Kernel.Tags.Style";
    public static string STYLE_RESOURCE = "style";
    public static string STYLE_RESOURCE_PREFIX = "valdaza-style";
    public static string STYLE_CLASS_PREFIX = "Valdaza";
    public static string LAYOUT_PACKAGE = "Valdaza.Kernel.Tags.LayoutV2";
    public static string LAYOUT_RESOURCE = "layout";
    public static string LAYOUT_RESOURCE_PREFIX = "valdaza-layout";
    public static string LAYOUT_CLASS_PREFIX = "Valdaza";


    public static string MENU_PACKAGE = "Valdaza.Kernel.Tags.Menu";
    public static string MENU_RESOURCE = "menu";
    public static string MENU_RESOURCE_PREFIX = "valdaza-menu";
    public static string MENU_CLASS_PREFIX = "Valdaza";


    public static string SCRIPT_PACKAGE = "Valdaza.Kernel.Tags.Script";
    public static string SCRIPT_RESOURCE = "script";
    public static string SCRIPT_RESOURCE_PREFIX = "valdaza-script";
    public static string SCRIPT_CLASS_PREFIX = "Valdaza";

    public static string PUBLICATIONS_PACKAGE = "Valdaza.Kernel.Tags.Publications";
    public static string PUBLICATIONS_RESOURCE = "publication";
    public static string PUBLICATIONS_RESOURCE_PREFIX = "valdaza-publication";
    public static string PUBLICATIONS_CLASS_PREFIX = "Valdaza";

    public static string DATASOURCE_PACKAGE = "Valdaza.Kernel.Tags.Datasource";
    public static string DATASOURCE_RESOURCE = "datasource";
    public static string DATASOURCE_RESOURCE_PREFIX = "valdaza-datasource";
    /// <summary>
    /// The datasource class prefix differs from the "Valdaza" prefix used by the other kinds.
    /// </summary>
    public static string DATASOURCE_CLASS_PREFIX = "ValdazaXml";

    /// <summary>
    /// A tag name that belongs to the datasource group.
    /// </summary>
    public static string DATASOURCE_TAG = "data";

    /// <summary>
    /// Uses the same package as the datasource group. Only the resource name, tag prefix and class
    /// prefix differ.
    /// </summary>
    public static string DATASOURCE_EXT_PACKAGE = "Valdaza.Kernel.Tags.Datasource";
    public static string DATASOURCE_EXT_RESOURCE = "datasourceext";
    public static string DATASOURCE_EXT_RESOURCE_PREFIX = "valdaza-ext-datasource";
    public static string DATASOURCE_EXT_CLASS_PREFIX = "Valdaza";


    public static string DICTIONARY_PACKAGE = "Valdaza.Kernel.Tags.Dictionaries";
    public static string DICTIONARY_RESOURCE = "dictionary";
    public static string DICTIONARY_RESOURCE_PREFIX = "valdaza-dictionary";
    public static string DICTIONARY_CLASS_PREFIX = "Valdaza";

    public static string CACHE_PACKAGE = "Valdaza.Kernel.Tags.Cache";
    public static string CACHE_RESOURCE = "cache";
    public static string CACHE_RESOURCE_PREFIX = "valdaza-cache";
    public static string CACHE_CLASS_PREFIX = "Valdaza";


    public static string TAB_PACKAGE = "Valdaza.Kernel.Tags.Tab";
    public static string TAB_RESOURCE = "tab";
    public static string TAB_RESOURCE_PREFIX = "valdaza-tab";
    public static string TAB_CLASS_PREFIX = "Valdaza";

    /// <summary>
    /// These are the property names accepted by ValdazaResourceDescriptor.GetProperties. They must
    /// match exactly, including case.
    /// </summary>
    public static string LANGUAGE = "language";
    public static string LANGUAGE_COUNTRY = "languageCountry";
    public static string LANGUAGE_VARIANT = "languageVariant";
    /// <summary>
    /// These have the same text as ATTR_THEME_NAME and ATTR_THEME_COLOR.
    /// </summary>
    public static string THEME_NAME = "themeName";
    public static string THEME_COLOR = "themeColor";

    /// <summary>
    /// DEVICE and VERSION have the same text as ATTR_DEVICE and ATTR_VERSION, and LANGUAGE matches
    /// ATTR_LANGUAGE.
    /// </summary>
    public static string DEVICE = "device";
    public static string VERSION = "version";


    /// <summary>
    /// Mixed case. GetProperties compares exactly, so "sitename" or "versionseckey" in lowercase
    /// return null.
    /// </summary>
    public static string SITENAME = "siteName";

    public static string VERSIONSECKEY = "versionSecKey";

    public static string BeforeActionHook = "BeforeActionHook";

    public static string GlobalMessage = "GlobalMessage";

  }

}

/*
 * Holds string constants used to assemble browser-detection script fragments and hidden input
 * markup while rendering.
 */
using System;

namespace Valdaza.Kernel.Core.Render
{
		public sealed class RenderStrings
		{
				public static String	BROWSER = "browser";
				/// <summary>
				/// Static field initializers run in textual order, so BROWSER must stay declared
				/// above this line or the result would be just "_".
				/// </summary>
				public static String	BROWSERVAR = "_" + BROWSER;
				public static String	CRLF = "\r\n";
				public static String	FUNCTION = "function";

				public static String	IE_BROWSER = "IE";
				public static String	NAVIGATOR_BROWSER = "NAV";
				public static String	MOZILLA_BROWSER = "MOZ";

				/// <summary>
				/// All three prefixes currently share the same value, so element ids come out the
				/// same whatever the browser.
				/// </summary>
				public static String	IE_PREFIX = "dom_";
				public static String	MOZILLA_PREFIX = "dom_";
				public static String	NAVIGATOR_PREFIX = "dom_";

				public static String	DETECT_IE = "(browserDetector.isIE)";
				public static String	DETECT_NAV = "(browserDetector.isNavigator)";
				public static String DETECT_MOZ = "(browserDetector.isMozilla)";

				public static String	OPEN_BRACKET = "(";
				public static String	CLOSED_BRACKET = ")";
				public static String OPEN_BRACE = "{";
				public static String CLOSED_BRACE = "}";

				public static String SEMICOLON = ";";
				public static String COMMA = ",";
				public static String OP_EQUAL = "=";

				/// <summary>
				/// Built from the fields above, giving "new browser()"; this field must stay after
				/// BROWSER and both bracket fields.
				/// </summary>
				public static String NEW_BROWSER = "new " + BROWSER + OPEN_BRACKET + CLOSED_BRACKET;

				// widget standard
				public static String	TAG_INPUT = "input";
				public static String	ATTR_NAME = "name";
				public static String	ATTR_ID = "id";
				public static String	ATTR_VALUE = "value";
				public static String	ATTR_TYPE = "type";
				public static String	VAR = "var";
				public static String	INPUT_HIDDEN = "hidden";


				public RenderStrings ()
				{
				}
		}
}

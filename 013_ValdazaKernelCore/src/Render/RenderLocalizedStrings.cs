/*
 * Fills the base class's resource format strings with a count or page numbers via string.Format.
 */
using System.Resources;

namespace Valdaza.Kernel.Core.Render
{
		public class RenderLocalizedStrings : RenderLocalizedStringsBase
		{
				#region NB_ELEMENTS

				public static string NB_ELEMENTS(int nbElements)
				{
						// The base name must be qualified here because this static method hides
						// the inherited property of the same name.
						return string.Format(RenderLocalizedStringsBase.NB_ELEMENTS, nbElements);
				}
				#endregion
				#region PAGE

				public static string PAGE(int currentPage, int totalPages)
				{
						return string.Format(RenderLocalizedStringsBase.PAGE, currentPage, totalPages);
				}
				#endregion
		}
}

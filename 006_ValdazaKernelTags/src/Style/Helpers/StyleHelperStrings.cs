/*
 * A concrete subclass of the generated resource-string base that adds nothing.
 */
namespace Valdaza.Kernel.Tags.Style.Helpers
{
    internal class StyleHelperStrings : StyleHelperStringsBase
    {
        public StyleHelperStrings()
        {
        }
    }
}

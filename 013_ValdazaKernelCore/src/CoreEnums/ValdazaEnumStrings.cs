/*
 * Declares ValdazaEnumStrings, a public subclass of ValdazaEnumStringsBase that adds no members.
 */
namespace Valdaza.Kernel.Core.CoreEnums
{

    public class ValdazaEnumStrings : ValdazaEnumStringsBase
    {
        public ValdazaEnumStrings()
        {

        }

    }
}

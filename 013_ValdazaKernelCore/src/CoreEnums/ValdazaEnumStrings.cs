namespace Valdaza.Kernel.Core.CoreEnums
{
    using Valdaza.Kernel.Tools.i18n;

    /// <summary>
    /// Adds nothing to its base class.
    /// </summary>
    public class ValdazaEnumStrings : ValdazaEnumStringsBase
    {
        public ValdazaEnumStrings()
        {

        }

    }
}

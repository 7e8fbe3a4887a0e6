namespace Valdaza.Kernel.Core.Globalization
{
    /// <summary>
    /// The engine's messages that take values, formatted from EngineLocalizedStringsBase.
    /// </summary>
    public class EngineLocalizedStrings : EngineLocalizedStringsBase
    {
        /// <summary>
        /// The element must have the attribute: (attribute, element).
        /// </summary>
        public static new string ERR_MISSING_ATTRIBUTE_ON(string attributeName, string elementName)
        {
            return string.Format(EngineLocalizedStringsBase.ERR_MISSING_ATTRIBUTE_ON, elementName, attributeName);
        }
    }
}

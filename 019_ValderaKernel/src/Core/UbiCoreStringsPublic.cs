using System.Globalization;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// The number separators of the current culture, which pages give their scripts.
    /// </summary>
    public static class UbiCoreStringsPublic
    {
        public static string DecimalSeparator
        {
            get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
        }

        public static string ThousandsSeparator
        {
            get { return CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator; }
        }
    }
}

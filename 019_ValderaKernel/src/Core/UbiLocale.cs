using System.Globalization;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// A language and country, such as fr-FR.
    /// </summary>
    public sealed class UbiLocale
    {
        private readonly string _language;
        private readonly string _country;

        public UbiLocale(string language, string country)
        {
            _language = language;
            _country = country;
        }

        public UbiLocale(CultureInfo culture)
        {
            string[] parts = culture.Name.Split('-');
            _language = parts[0];
            _country = parts.Length > 1 ? parts[1] : null;
        }

        /// <summary>
        /// The name of the locale as a culture name: "fr-FR", or "fr" without a country.
        /// </summary>
        public string CompatibilityName
        {
            get { return string.IsNullOrEmpty(_country) ? _language : _language + "-" + _country; }
        }

        public CultureInfo GetCulture()
        {
            return CultureInfo.GetCultureInfo(CompatibilityName);
        }

        public override string ToString()
        {
            return CompatibilityName;
        }
    }
}

// Stand-in for the Sage.Common.Tools shared library (configuration and plug-in contracts), which can't be had here.
using System.Configuration;
using System.Globalization;

namespace Sage.Common.Tools.Configuration
{
    /// <summary>Typed reads of the application settings (appSettings); a missing key gives the default.</summary>
    public static class SctConfiguration
    {
        public static int GetIntValue(string key, int defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool GetBooleanValue(string key, bool defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return value == null ? defaultValue : bool.Parse(value);
        }
    }
}

namespace Sage.Common.Tools.Plugins
{
    /// <summary>A plug-in the host loads by name and initializes once.</summary>
    public interface ISctPlugin
    {
        string PluginName { get; }

        bool Initialize();
    }
}

// Stand-in for the Sage.Common.Tools shared library (configuration and plug-in contracts), which can't be had here.
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;

namespace Sage.Common.Tools.Configuration
{
    /// <summary>Typed reads of the application settings (appSettings); a missing key gives the default. A value set
    /// while the application runs is kept in memory and read before the file's.</summary>
    public static class SctConfiguration
    {
        private static readonly Dictionary<string, string> _setValues = new Dictionary<string, string>();

        public static string GetStringValue(string key)
        {
            lock (_setValues)
            {
                string value;
                return _setValues.TryGetValue(key, out value) ? value : ConfigurationManager.AppSettings[key];
            }
        }

        public static void SetBooleanValue(string key, bool value)
        {
            lock (_setValues)
            {
                _setValues[key] = value.ToString();
            }
        }

        public static int GetIntValue(string key, int defaultValue)
        {
            string value = GetStringValue(key);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool GetBooleanValue(string key, bool defaultValue)
        {
            string value = GetStringValue(key);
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

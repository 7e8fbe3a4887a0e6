using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Sage.EdiPostFront
{
    /// <summary>
    /// Sets the Internet Explorer version the WebBrowser control emulates for this executable
    /// (HKCU FEATURE_BROWSER_EMULATION); without it the control renders as IE7.
    /// </summary>
    public static class InternetExplorerBrowserEmulation
    {
        private const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        public enum BrowserEmulationVersion
        {
            Default = 0,
            Version7 = 7000,
            Version8 = 8000,
            Version9 = 9000,
            Version10 = 10000,
            Version11 = 11001
        }

        private static string ProgramName => Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

        public static BrowserEmulationVersion GetBrowserEmulationVersion()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(BrowserEmulationKey, false))
            {
                var value = key?.GetValue(ProgramName);
                return value != null ? (BrowserEmulationVersion)Convert.ToInt32(value) : BrowserEmulationVersion.Default;
            }
        }

        public static bool IsBrowserEmulationSet()
        {
            return GetBrowserEmulationVersion() != BrowserEmulationVersion.Default;
        }

        /// <summary>
        /// Sets the given version (Default removes the entry) and returns the one in place before.
        /// </summary>
        public static BrowserEmulationVersion SetBrowserEmulationVersion(BrowserEmulationVersion version)
        {
            var previous = GetBrowserEmulationVersion();
            using (var key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
            {
                if (version == BrowserEmulationVersion.Default)
                    key.DeleteValue(ProgramName, false);
                else
                    key.SetValue(ProgramName, (int)version, RegistryValueKind.DWord);
            }
            return previous;
        }

        /// <summary>
        /// Sets the newest version (IE11) and returns the one in place before.
        /// </summary>
        public static BrowserEmulationVersion SetBrowserEmulationVersion()
        {
            return SetBrowserEmulationVersion(BrowserEmulationVersion.Version11);
        }
    }
}

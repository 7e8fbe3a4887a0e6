using System;
using System.IO;
using Valdera.Kernel.Core;

namespace Bratania.Shell.Bizlog.Main
{
    /// <summary>
    /// The shell's preferences for the current user, kept in Bratania\Preferences.xml under the
    /// user's application data.
    /// </summary>
    public static class BrataniaPreferences
    {
        private static readonly UbiApplicationSettings _settings = new UbiApplicationSettings(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bratania"), "Preferences.xml");

        public static UbiApplicationSettings Settings
        {
            get { return _settings; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Folders of the application, and the common settings: named counters kept in a file of the
    /// common folder ("name=value" lines), shared by every user of the machine.
    /// </summary>
    public static class UbiApplicationData
    {
        private static readonly object _settingsSyncRoot = new object();

        /// <summary>
        /// The machine's folder for data common to all users.
        /// </summary>
        public static string CommonApplicationData
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); }
        }

        /// <summary>
        /// The application's common folder: the "ApplicationData.CommonFolder" setting, or Valdera
        /// under the common application data.
        /// </summary>
        public static string CommonFolder
        {
            get
            {
                string folder = ConfigurationManager.AppSettings["ApplicationData.CommonFolder"];
                return String.IsNullOrEmpty(folder) ? Path.Combine(CommonApplicationData, "Valdera") : folder;
            }
        }

        /// <summary>
        /// The folder the application runs from, without a trailing separator.
        /// </summary>
        public static string InstallationFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'); }
        }

        private static string SettingsPath
        {
            get { return Path.Combine(CommonFolder, "CommonSettings.txt"); }
        }

        private static Dictionary<string, string> ReadSettings()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            if (File.Exists(SettingsPath))
            {
                foreach (string line in File.ReadAllLines(SettingsPath))
                {
                    int equal = line.IndexOf('=');
                    if (equal > 0)
                    {
                        settings[line.Substring(0, equal)] = line.Substring(equal + 1);
                    }
                }
            }
            return settings;
        }

        private static void WriteSettings(Dictionary<string, string> settings)
        {
            Directory.CreateDirectory(CommonFolder);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> setting in settings)
            {
                lines.Add(setting.Key + "=" + setting.Value);
            }
            File.WriteAllLines(SettingsPath, lines.ToArray());
        }

        /// <summary>
        /// Increments the named counter (0 when new) and returns its new value.
        /// </summary>
        public static int AllocateCommonCounter(string name)
        {
            lock (_settingsSyncRoot)
            {
                Dictionary<string, string> settings = ReadSettings();
                string text;
                int value = settings.TryGetValue(name, out text) ? Int32.Parse(text) + 1 : 1;
                settings[name] = value.ToString();
                WriteSettings(settings);
                return value;
            }
        }

        /// <summary>
        /// Forgets the named setting, e.g. a counter moved into the database.
        /// </summary>
        public static void RemoveCommonSettings(string name)
        {
            lock (_settingsSyncRoot)
            {
                Dictionary<string, string> settings = ReadSettings();
                if (settings.Remove(name))
                {
                    WriteSettings(settings);
                }
            }
        }
    }
}

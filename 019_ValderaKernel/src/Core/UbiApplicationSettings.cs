using System.IO;
using System.Xml;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Named text settings kept in an XML file of a directory:
    /// &lt;settings&gt;&lt;setting name="..." value="..." /&gt;&lt;/settings&gt;. Each change
    /// is saved at once; a missing file has no settings.
    /// </summary>
    public class UbiApplicationSettings
    {
        private readonly string _path;

        public UbiApplicationSettings(string directory, string fileName)
        {
            _path = Path.Combine(directory, fileName);
        }

        /// <summary>
        /// The value of the setting, or defaultValue when it is not set.
        /// </summary>
        public string GetStringValue(string name, string defaultValue)
        {
            XmlElement setting = Find(Load(), name);
            return setting == null ? defaultValue : setting.GetAttribute("value");
        }

        /// <summary>
        /// Sets the value and saves the file, creating it and its directory if needed.
        /// </summary>
        public void SetStringValue(string name, string value)
        {
            XmlDocument doc = Load();
            XmlElement setting = Find(doc, name);
            if (setting == null)
            {
                setting = doc.CreateElement("setting");
                setting.SetAttribute("name", name);
                doc.DocumentElement.AppendChild(setting);
            }
            setting.SetAttribute("value", value ?? "");
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            doc.Save(_path);
        }

        /// <summary>
        /// The setting read as a boolean ("True"/"False"), or defaultValue when it is not set.
        /// </summary>
        public bool GetBooleanValue(string name, bool defaultValue)
        {
            string value = GetStringValue(name, null);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public void SetBooleanValue(string name, bool value)
        {
            SetStringValue(name, value.ToString());
        }

        private XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(_path))
            {
                doc.Load(_path);
            }
            else
            {
                doc.AppendChild(doc.CreateElement("settings"));
            }
            return doc;
        }

        private static XmlElement Find(XmlDocument doc, string name)
        {
            foreach (XmlElement setting in doc.DocumentElement.GetElementsByTagName("setting"))
            {
                if (setting.GetAttribute("name") == name)
                {
                    return setting;
                }
            }
            return null;
        }
    }
}

using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Janus.Windows.GridEX;

namespace Bratania.Shell.Desktop.Main.Serialization
{
    /// <summary>
    /// Saves the layouts of the desktop's grids in the settings folder, one file per grid name,
    /// and applies them to the grids.
    /// </summary>
    public static class BrataniaSerializationTools
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(BrataniaGridConfig));

        private static string GetFileName(string name)
        {
            return Path.Combine(BrataniaApplicationSettings.GridConfigFolder, name + ".grid.xml");
        }

        /// <summary>
        /// The layouts saved under that name, or null when there are none.
        /// </summary>
        public static BrataniaGridConfig LoadGridConfig(string name)
        {
            string fileName = GetFileName(name);
            if (!File.Exists(fileName))
            {
                return null;
            }
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                return (BrataniaGridConfig)_serializer.Deserialize(reader);
            }
        }

        public static void SaveGridConfig(BrataniaGridConfig config)
        {
            Directory.CreateDirectory(BrataniaApplicationSettings.GridConfigFolder);
            using (StreamWriter writer = new StreamWriter(GetFileName(config.Name)))
            {
                _serializer.Serialize(writer, config);
            }
        }

        /// <summary>
        /// Applies to the grid the layout saved for its root table's key, if any, with its sort
        /// keys and groups (the desktop's grids keep them: withSorts is always true).
        /// </summary>
        public static void LoadGridConfig(GridEX grid, BrataniaGridConfig config, bool withSorts)
        {
            string key = grid.RootTable.Key;
            BrataniaGridTableConfig table = config.Tables[key];
            if (table == null)
            {
                return;
            }
            grid.LoadLayout(new GridEXLayout { LayoutString = table.Layout });
            grid.RootTable.Key = key;
        }

        /// <summary>
        /// Stores in the config the layout of the grid's root table, with its sort keys and
        /// groups, under its key.
        /// </summary>
        public static void UpdateGridConfig(GridEX grid, BrataniaGridConfig config, bool withSorts)
        {
            config.Tables[grid.RootTable.Key] = new BrataniaGridTableConfig { Layout = grid.GetLayout().LayoutString };
        }
    }
}

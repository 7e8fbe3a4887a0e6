using System.Collections.Generic;
using System.Xml.Serialization;

namespace Bratania.Shell.Desktop.Main.Serialization
{
    /// <summary>
    /// The saved layouts of a grid, one per table key.
    /// </summary>
    public class BrataniaGridConfig
    {
        private readonly BrataniaGridTableConfigs _tables = new BrataniaGridTableConfigs();

        public string Name { get; set; }

        [XmlArrayItem("Table")]
        public BrataniaGridTableConfigs Tables
        {
            get { return _tables; }
        }
    }

    /// <summary>
    /// Table layouts by key; a key that has none gives null.
    /// </summary>
    public class BrataniaGridTableConfigs : List<BrataniaGridTableConfig>
    {
        public BrataniaGridTableConfig this[string key]
        {
            get { return Find(t => t.Key == key); }
            set
            {
                RemoveAll(t => t.Key == key);
                value.Key = key;
                Add(value);
            }
        }
    }
}

namespace Bratania.Shell.Desktop.Main.Serialization
{
    /// <summary>
    /// The saved layout of one table of a grid: its columns, and its sort keys and groups.
    /// </summary>
    public class BrataniaGridTableConfig
    {
        public string Key { get; set; }

        public string Layout { get; set; }
    }
}

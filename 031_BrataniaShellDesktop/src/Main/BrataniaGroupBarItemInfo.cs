namespace Bratania.Shell.Desktop.Main
{
    /// <summary>
    /// An entry of the desktop's group bar (a group of pages, such as the declarations).
    /// </summary>
    public class BrataniaGroupBarItemInfo
    {
        public BrataniaGroupBarItemInfo(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }
}

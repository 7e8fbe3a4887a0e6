using System.Collections.Generic;
using Bratania.Shell.Desktop.Main;

namespace Bratania.Shell.Desktop.Services
{
    /// <summary>
    /// The desktop: its main window and the entries of its group bar, each known by its tag.
    /// </summary>
    public class BrataniaDesktopManager
    {
        private readonly BrataniaMainForm _mainForm;
        private readonly List<BrataniaGroupBarItemInfo> _groupBarItems = new List<BrataniaGroupBarItemInfo>();

        public BrataniaDesktopManager(BrataniaMainForm mainForm)
        {
            _mainForm = mainForm;
        }

        public BrataniaMainForm MainForm
        {
            get { return _mainForm; }
        }

        public IList<BrataniaGroupBarItemInfo> GroupBarItems
        {
            get { return _groupBarItems.AsReadOnly(); }
        }

        /// <summary>
        /// Adds the entry to the group bar, at position (its end when out of range, or when atEnd),
        /// and returns its tag (tags follow the order the entries were added in).
        /// </summary>
        public int AddGroupBarItem(BrataniaGroupBarItemInfo info, bool atEnd, int position)
        {
            if (atEnd || position < 0 || position > _groupBarItems.Count)
            {
                position = _groupBarItems.Count;
            }
            _groupBarItems.Insert(position, info);
            return _groupBarItems.Count - 1;
        }
    }
}

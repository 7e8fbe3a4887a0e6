using System.Windows.Forms;
using Janus.Windows.Common;

namespace Bratania.Shell.Desktop.Main
{
    /// <summary>
    /// The desktop's main window: the owner of its dialogs, whose look they share.
    /// </summary>
    public class BrataniaMainForm : Form
    {
        private readonly VisualStyleManager _visualStyleManager = new VisualStyleManager();

        public VisualStyleManager VisualStyleManager
        {
            get { return _visualStyleManager; }
        }
    }
}

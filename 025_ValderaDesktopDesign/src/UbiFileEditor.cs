using System.Windows.Forms.Design;

namespace Valdera.Desktop.Design
{
    /// <summary>
    /// Property grid editor of a tag attribute holding a file path: it opens a file dialog.
    /// </summary>
    public class UbiFileEditor : FileNameEditor
    {
    }
}

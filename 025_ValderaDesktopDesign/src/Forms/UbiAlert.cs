using System.Windows.Forms;

namespace Valdera.Desktop.Forms
{
    /// <summary>
    /// Tells the user about an operation's outcome in a message box.
    /// </summary>
    public static class UbiAlert
    {
        /// <summary>
        /// Shows the message of a failure.
        /// </summary>
        public static void Failure(string message)
        {
            MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}

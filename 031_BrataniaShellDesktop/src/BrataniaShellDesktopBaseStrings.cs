/*
 * Reads the shell desktop's display texts from an embedded resource table, with one static
 * property per text name. All of them go through a single ResourceManager, built on first use
 * against this class's own assembly.
 */
using System.Resources;

namespace Bratania.Shell.Desktop
{
    /// <summary>
    /// Texts of the shell desktop, read from the embedded resources
    /// "Bratania.Shell.Desktop.BrataniaShellDesktopBaseStrings".
    /// </summary>
    public class BrataniaShellDesktopBaseStrings
    {
        private static ResourceManager _resourceManager;

        /// <summary>
        /// Protected, so only derived classes can create instances; every member here is static and
        /// needs none.
        /// </summary>
        protected BrataniaShellDesktopBaseStrings()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    // Built once, on the first read of any text, and kept for the rest of the
                    // process; each later read reuses it.
                    _resourceManager = new ResourceManager("Bratania.Shell.Desktop.BrataniaShellDesktopBaseStrings", typeof(BrataniaShellDesktopBaseStrings).Assembly);
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// The software deposit number (IDDN) shown for the product.
        /// </summary>
        public static string ProductIDDN
        {
            // ResourceManager.GetString returns null for a name the table does not hold, so a
            // missing entry reads as null rather than raising an error.
            get { return ResourceManager.GetString("ProductIDDN"); }
        }

        public static string GroupByThisFieldText
        {
            get { return ResourceManager.GetString("GroupByThisFieldText"); }
        }

        public static string NotGroupByThisFieldText
        {
            get { return ResourceManager.GetString("NotGroupByThisFieldText"); }
        }

        public static string FieldChooserTitle
        {
            get { return ResourceManager.GetString("FieldChooserTitle"); }
        }
    }
}

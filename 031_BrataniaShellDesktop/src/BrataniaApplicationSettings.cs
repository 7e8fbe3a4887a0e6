using System;
using System.Drawing;
using System.IO;

namespace Bratania.Shell.Desktop
{
    /// <summary>
    /// Settings of the desktop kept for the session of the user: window sizes and the folder of
    /// the saved grid layouts.
    /// </summary>
    public static class BrataniaApplicationSettings
    {
        private static Size _addresseeStatusSize = new Size(631, 301);
        private static string _gridConfigFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bratania", "Grids");

        /// <summary>
        /// Size of the addressee status dialog, restored when it opens and saved when it closes.
        /// </summary>
        public static Size AddresseeStatusSize
        {
            get { return _addresseeStatusSize; }
            set { _addresseeStatusSize = value; }
        }

        /// <summary>
        /// Folder of the grid layouts saved by BrataniaSerializationTools.
        /// </summary>
        public static string GridConfigFolder
        {
            get { return _gridConfigFolder; }
            set { _gridConfigFolder = value; }
        }
    }
}

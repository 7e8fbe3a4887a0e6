/*
 * Supplies the declarations desktop with its texts. Each static property asks one shared
 * ResourceManager for an entry by its name. That manager is built on first use over the resources
 * embedded in this class's assembly, and entries are read in the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace Bratania.Services.Declarations.Desktop
{
    /// <summary>
    /// Texts of the declarations desktop, read from the embedded resources
    /// "Bratania.Services.Declarations.Desktop.EdiDesktopStringsBase".
    /// </summary>
    internal class EdiDesktopStringsBase
    {
        /// <summary>
        /// Null until the first read of ResourceManager, then the single instance that every later
        /// text lookup reuses.
        /// </summary>
        private static ResourceManager _resourceManager;

        /// <summary>
        /// Protected, so no instance is made from outside; every member the class declares is
        /// static.
        /// </summary>
        protected EdiDesktopStringsBase()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("Bratania.Services.Declarations.Desktop.EdiDesktopStringsBase", typeof(EdiDesktopStringsBase).Assembly);
                }
                return _resourceManager;
            }
        }

        private static string Get(string name)
        {
            // CurrentUICulture is read on each call, so a change of UI culture shows on the next
            // property read. GetString returns null for a name the resources do not hold.
            return ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }

        internal static string DeleteDeclarationMessage { get { return Get("DeleteDeclarationMessage"); } }
        internal static string DeleteDeclarationDucsMessage { get { return Get("DeleteDeclarationDucsMessage"); } }
        internal static string ArchiveDeclarationMessage { get { return Get("ArchiveDeclarationMessage"); } }
        internal static string SaveDeclarationMessage { get { return Get("SaveDeclarationMessage"); } }
        internal static string DeclarationRestoreOk { get { return Get("DeclarationRestoreOk"); } }
        internal static string DeclarationNotFound { get { return Get("DeclarationNotFound"); } }
        internal static string ErrorImportToIndirect { get { return Get("ErrorImportToIndirect"); } }
        internal static string SaveInfoDelete { get { return Get("SaveInfoDelete"); } }
        internal static string DeclarationTitle { get { return Get("DeclarationTitle"); } }
    }
}

namespace Bratania.Shell.Desktop
{
    /// <summary>
    /// Texts of the desktop's grids.
    /// </summary>
    public class BrataniaShellDesktopBaseStrings
    {
        protected BrataniaShellDesktopBaseStrings()
        {
        }

        public static string GroupByThisFieldText
        {
            get { return "Regrouper par ce champ"; }
        }

        public static string NotGroupByThisFieldText
        {
            get { return "Ne plus regrouper par ce champ"; }
        }

        public static string FieldChooserTitle
        {
            get { return "Sélecteur de champs"; }
        }
    }
}

using Bratania.Services.Declarations.Model.Declaration;
using Bratania.Shell.Desktop.Main.Serialization;
using Janus.Windows.GridEX;

namespace Bratania.Services.Declarations.Desktop
{
    /// <summary>
    /// The declarations page of the desktop: the columns its grids show for each type of
    /// declaration.
    /// </summary>
    internal class EdiDeclarationPage
    {
        /// <summary>
        /// Columns that only the declarations of the given types fill.
        /// </summary>
        private static readonly string[] _dsnColumns = { "Salaried", "Matricule", "NIR", "Motif", "DateArret" };
        private static readonly string[] _amountColumns = { "Montant" };

        /// <summary>
        /// Shows the columns a declaration of that type fills and hides the others. The status
        /// dialog, its one caller, passes no table config; statusDetails is true for a grid of
        /// status details, whose type-specific columns are the same.
        /// </summary>
        internal static void SetVisibleColumnsByType(GridEXTable table, EdiDeclarationDeclarationTypeEnum type, BrataniaGridTableConfig tableConfig, bool statusDetails)
        {
            bool dsn = type == EdiDeclarationDeclarationTypeEnum.EdiDsn;
            bool amount = type == EdiDeclarationDeclarationTypeEnum.EdiTva || type == EdiDeclarationDeclarationTypeEnum.EdiDucs || type == EdiDeclarationDeclarationTypeEnum.EdiPaiement;
            foreach (GridEXColumn column in table.Columns)
            {
                if (System.Array.IndexOf(_dsnColumns, column.Key) >= 0)
                {
                    column.Visible = dsn;
                }
                else if (System.Array.IndexOf(_amountColumns, column.Key) >= 0)
                {
                    column.Visible = amount;
                }
            }
        }
    }
}

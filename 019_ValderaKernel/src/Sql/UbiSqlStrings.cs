/*
 * Builds the French messages shown for database errors. It adds one fixed text and three methods
 * that join their arguments into a message, and it inherits the fixed texts of UbiSqlStringsBase.
 */
namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Database error messages that take values.
    /// </summary>
    public class UbiSqlStrings : UbiSqlStringsBase
    {
        public static string DatabaseBusyError
        {
            get { return "La base de données est utilisée par un autre programme. Réessayez plus tard."; }
        }

        public static string DatabaseOdbcError(string url, string password)
        {
            return "Impossible d'ouvrir la base de données '" + url + "' (mot de passe " + password + ").";
        }

        public static string OdbcDatasourceMissing(string dataSource)
        {
            return "La source de données ODBC '" + dataSource + "' n'existe pas.";
        }

        /// <summary>
        /// Arguments are joined without formatting: a count of 0 and an expectedCount of 1 give "La
        /// requête a modifié 0 ligne(s) au lieu de 1 : " followed by the SQL.
        /// </summary>
        public static string StatementUpdateCountError(string sql, int count, int expectedCount)
        {
            return "La requête a modifié " + count + " ligne(s) au lieu de " + expectedCount + " : " + sql;
        }
    }
}

/*
 * Holds fixed French messages for database failures. Each is a static read-only property that
 * returns the same literal on every read. UbiSqlStrings derives from this class, so its callers
 * reach these texts next to its own messages that take values.
 */
namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Messages shown to the user for database errors.
    /// </summary>
    public class UbiSqlStringsBase
    {
        public static string TCPProviderError
        {
            get { return "Le serveur de base de données ne répond pas. Vérifiez qu'il est démarré et joignable sur le réseau."; }
        }

        public static string RecordIsLockedError
        {
            get { return "L'enregistrement est verrouillé par un autre utilisateur. Réessayez plus tard."; }
        }

        /// <summary>
        /// The message takes no value: it names no table or page. It asks the user to run a repair
        /// before continuing.
        /// </summary>
        public static string DatabaseCorruptedWithTrashMessage
        {
            get { return "La base de données est endommagée (mauvaise longueur de page poubelle). Lancez sa réparation avant de continuer."; }
        }

        public static string InvalidSouche
        {
            get { return "La souche de la base de données n'est pas valide."; }
        }

        public static string LoginPasswordIncorrect
        {
            get { return "L'identifiant ou le mot de passe de la base de données est incorrect"; }
        }

        /// <summary>
        /// This message concerns two databases at once, the accounting one and the ledger one, and
        /// requires the same password in both.
        /// </summary>
        public static string WarningNeedSamePasswordInAccountingAndLegerDb
        {
            get { return "Le mot de passe doit être le même dans la base comptable et dans la base du grand livre."; }
        }

        public static string BackofficeDbVersionIncompatibleWithODBCVersion
        {
            get { return "La version de la base de gestion n'est pas compatible avec la version du pilote ODBC installé."; }
        }
    }
}

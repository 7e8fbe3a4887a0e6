/*
 * Builds messages of the meta layer by joining the given values into fixed English sentences;
 * messages that need no values come from the inherited base class.
 */
namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Texts of the meta layer built from values.
    /// </summary>
    public class UbiMetaStrings : UbiMetaStringsBase
    {
        public static string BizlogMetaModelVersionMismatch(int databaseVersion, int worldVersion)
        {
            return "The database was last updated by version " + databaseVersion + " of the model, newer than version " + worldVersion + " of this application.";
        }

        public static string GeneratedMigrationScriptHeaderOnLine(System.DateTime date)
        {
            // HH is the 24-hour clock, so a date at 2:05 PM prints as 14:05:00.
            return "On-line migration script generated on " + date.ToString("yyyy-MM-dd HH:mm:ss") + ": it can run while the application is in use.";
        }

        public static string GeneratedMigrationScriptHeaderOffLine(System.DateTime date)
        {
            return "Off-line migration script generated on " + date.ToString("yyyy-MM-dd HH:mm:ss") + ": the application must be stopped while it runs.";
        }
    }
}

/*
 * Holds fixed messages of the meta layer as static expression-bodied properties, so each read
 * returns the same literal.
 */
namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Texts of the meta layer.
    /// </summary>
    public class UbiMetaStringsBase
    {
        public static string ErrorCouldNotInitializeTheCache => "The cache could not be initialized.";

        public static string InvalidForeignKey => "The object referenced by this key does not exist.";

        public static string HistorizationIsDisabled => "Historization is not enabled on this cache.";
    }
}

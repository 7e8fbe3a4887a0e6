namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Gives the text of a key in the current language.
    /// </summary>
    public interface IUbiLocalProvider
    {
        /// <summary>
        /// The localized text of the key; with returnKeyIfMissing, the key itself when it has none.
        /// </summary>
        string GetLocalizedString(string key, bool returnKeyIfMissing);
    }
}

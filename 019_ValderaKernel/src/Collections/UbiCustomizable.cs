namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// One variant of a customizable item (a file, a resource): the variants of an item are
    /// chained through NextNode, and each tells the value of its customization properties
    /// (site, language, device...), by which a selector picks the one that fits best.
    /// </summary>
    public interface UbiCustomizable : UbiLinkedNode
    {
        string Key { get; }

        /// <summary>
        /// The key of the item with its customization values.
        /// </summary>
        string VariantKey { get; }

        /// <summary>
        /// The value of the customization property, or null when the variant does not set it.
        /// </summary>
        string GetProperties(string name);
    }
}

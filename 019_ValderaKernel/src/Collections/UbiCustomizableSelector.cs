namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// Tells the customization values wanted (the current site, language, device...).
    /// </summary>
    public interface UbiCustomizableSelector
    {
        string GetProperties(string name, object selectorParam);
    }
}

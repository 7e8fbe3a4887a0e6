namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Markup names of the style attributes that make a style class a table style.
    /// </summary>
    public sealed class GenericStrings
    {
        private GenericStrings() { }

        public const string ATTR_CAPTION_BGCOLOR = "captionbgcolor";
        public const string ATTR_CAPTION_COLOR = "captioncolor";
        public const string ATTR_FOOTER_BGCOLOR = "footerbgcolor";
        public const string ATTR_FOOTER_COLOR = "footercolor";
        public const string ATTR_ALTERNATEROW_BGCOLOR = "alternaterowbgcolor";
        public const string ATTR_ALTERNATEROW_COLOR = "alternaterowcolor";
        public const string ATTR_STANDARDROW_BGCOLOR = "standardrowbgcolor";
        public const string ATTR_STANDARDROW_COLOR = "standardrowcolor";
    }
}

using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

namespace Valdaza.Kernel.Tools.Image
{
    /// <summary>
    /// Drawing helpers of the image builders: colours from their markup form, font names, text
    /// sizes and saving an image to a file.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// The colour of "#rrggbb" (or "#rgb"), else of its name (e.g. "white").
        /// </summary>
        public static Color GetColor(string color)
        {
            if (color.StartsWith("#"))
            {
                string hex = color.Substring(1);
                if (hex.Length == 3)
                {
                    hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                }
                int rgb = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return Color.FromArgb((rgb >> 16) & 0xff, (rgb >> 8) & 0xff, rgb & 0xff);
            }
            return Color.FromName(color);
        }

        /// <summary>
        /// The font family drawn for a CSS font list: its first name, generic names mapped to
        /// the system's families.
        /// </summary>
        public static string GetFontMapping(string fontFamily)
        {
            string name = fontFamily.Split(',')[0].Trim().Trim('"', '\'');
            switch (name.ToLowerInvariant())
            {
                case "serif":
                    return FontFamily.GenericSerif.Name;
                case "sans-serif":
                    return FontFamily.GenericSansSerif.Name;
                case "monospace":
                    return FontFamily.GenericMonospace.Name;
                default:
                    return name;
            }
        }

        /// <summary>
        /// Saves the image to the file in the format named ("png", "gif", "jpeg").
        /// </summary>
        public static void SaveToFile(System.Drawing.Image image, string path, string format)
        {
            ImageFormat imageFormat;
            switch (format.ToLowerInvariant())
            {
                case "gif":
                    imageFormat = ImageFormat.Gif;
                    break;
                case "jpeg":
                case "jpg":
                    imageFormat = ImageFormat.Jpeg;
                    break;
                default:
                    imageFormat = ImageFormat.Png;
                    break;
            }
            // Through a stream: the path may hold backslashes, which only the managed file I/O maps.
            using (var stream = System.IO.File.Create(path))
            {
                image.Save(stream, imageFormat);
            }
        }

        /// <summary>
        /// The size of a text drawn in a font, and the font's ascent, in pixels.
        /// </summary>
        public sealed class TextMetrics
        {
            public TextMetrics(Font font, string text)
            {
                using (Bitmap bitmap = new Bitmap(1, 1))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    SizeF size = graphics.MeasureString(text ?? "", font);
                    Width = (int)System.Math.Ceiling(size.Width);
                    Height = (int)System.Math.Ceiling(font.GetHeight(graphics));
                    float em = font.FontFamily.GetEmHeight(font.Style);
                    Ascent = (int)System.Math.Ceiling(font.Size * font.FontFamily.GetCellAscent(font.Style) / em);
                }
            }

            public int Width { get; }

            public int Height { get; }

            public int Ascent { get; }
        }
    }
}

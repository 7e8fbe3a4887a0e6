using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace Valdera.Desktop.Design
{
    /// <summary>
    /// Property grid editor of a color tag attribute kept as HTML text ("#RRGGBB" or a color
    /// name): the text is typed in the grid, which paints the color beside it.
    /// </summary>
    public class UbiColorEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            Color color = _toColor(e.Value as string);
            if (!color.IsEmpty)
            {
                using (SolidBrush brush = new SolidBrush(color))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
        }

        private static Color _toColor(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Color.Empty;
            }
            try
            {
                return ColorTranslator.FromHtml(text);
            }
            catch (Exception)
            {
                return Color.Empty;
            }
        }
    }
}

using System;
using System.Drawing;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.Core
{

    /// <summary>
    /// Image loading that never throws: a file that cannot be read yields a 1x1 bitmap and a
    /// warning.
    /// </summary>
    public static class FileImageHelper
    {
        public static Image ImageFromFile(string sourceFile)
        {
            try
            {
                // Image.FromFile reports unsupported image formats as OutOfMemoryException, which
                // is why that case gets its own handler.
                // Read through the managed file I/O, which maps the backslash paths under Mono.
                return Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(sourceFile)));
            }
            catch (OutOfMemoryException)
            {
                Bitmap image = new Bitmap(1, 1);
                UbiLog.Warning("INVALID_IMAGE", "try to load an invalid image : " + sourceFile);
                return image;
            }
            catch (Exception)
            {
                Bitmap image = new Bitmap(1, 1);
                UbiLog.Warning("INVALID_IMAGE", "try to load an invalid image : " + sourceFile);
                return image;
            }
        }
    } // FileImageHelper

} // Valdaza.Kernel.Core.Core

namespace Valdaza.Kernel.Tags.Render.Helpers
{
    using Valdaza.Kernel.Core.Core;
    using Valdaza.Kernel.Core.FileManager;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Tools.Image;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Builds button state images from a single background picture; only the over state gets a
    /// bevelled border, every other state is the background copied at its own size.
    /// </summary>
    public class ButtonBuilder : DynImageBuilder
    {
        protected override void PreRenderInit()
        {
        }

        protected override void FillMetaInfo(FileMetaInfo fmInfo, string stateKey)
        {
        }

        protected override void CreateImage(RenderingContext context, string stateKey, string stateKeyBis, string outputFile)
        {
            DynImageBuilder.BgGetResult result1 = this._getStdBased(context, stateKey, stateKeyBis);
            this._bgFilePath = result1.BgFilePath;
            this._bgFileKey = result1.BgFileKey;
            using (Image image1 = FileImageHelper.ImageFromFile(this._bgFilePath))
            {
                this._width = image1.Width;
                this._height = image1.Height;
                // Border inset in pixels. Images 16 pixels wide or less get no inset, so the frame
                // sits on the outer edge; a 100x30 image gives x 3..96 and y 3..26.
                int num1 = 3;
                if (this._width <= 0x10)
                {
                    num1 = 0;
                }
                int num2 = num1;
                int num3 = (this._width - 1) - num1;
                int num4 = num1;
                int num5 = (this._height - 1) - num1;
                Color color1 = ImageHelper.GetColor("#ffffff");
                Color color2 = ImageHelper.GetColor("#808080");
                Pen pen1 = new Pen(color1, 1f);
                Pen pen2 = new Pen(color2, 1f);
                // Drawing goes onto a new bitmap copy, so the loaded background file stays
                // unchanged and can be released by its using block.
                using (Image image2 = new Bitmap(image1, this._width, this._height))
                {
                    using (Graphics graphics1 = Graphics.FromImage(image2))
                    {
                        graphics1.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics1.SmoothingMode = SmoothingMode.HighQuality;
                        graphics1.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        graphics1.CompositingQuality = CompositingQuality.HighQuality;
                        // Light top and left edges with dark right and bottom edges give the
                        // raised look; the dark lines start one pixel in so they leave the light
                        // corners alone.
                        if (!stateKey.Equals(DynImageBuilder.OFF_KEY) && stateKey.Equals(DynImageBuilder.OVER_KEY))
                        {
                            graphics1.DrawLine(pen1, num2, num4, num2, num5);
                            graphics1.DrawLine(pen1, num2, num4, num3, num4);
                            graphics1.DrawLine(pen2, num3, num4 + 1, num3, num5);
                            graphics1.DrawLine(pen2, num2 + 1, num5, num3, num5);
                        }
                        // Saves while the graphics object is still open; the format follows the
                        // device's PNG support, matching the extension chosen for the file name.
                        DynImageBuilder.SaveToFile(context, image2, outputFile);
                    }
                }
            }
        }

        protected override string Key =>
            null;

        protected override bool UseSeparateBackgroundImage() =>
            false;
    }
}

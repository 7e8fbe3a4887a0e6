/*
 * Draws a button image from a background picture. The background is copied at its own size and,
 * for the over state only, a one-pixel bevel is drawn on it before the result is saved. The base
 * class calls CreateImage for each state whose cached file must be rebuilt. The background path
 * and key, width and height set here feed the base class's stored metadata and its Width and
 * Height.
 */
namespace Valdaza.Kernel.Tags.Render.Helpers
{
    using Valdaza.Kernel.Core.Core;
    using Valdaza.Kernel.Core.FileManager;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Tools.Image;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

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
            // UseSeparateBackgroundImage returns false, so the background is looked up under
            // ImageKey alone and every state starts from the same picture. The path and key are
            // kept so the base class can record them once the image exists.
            DynImageBuilder.BgGetResult background = this._getStdBased(context, stateKey, stateKeyBis);
            this._bgFilePath = background.BgFilePath;
            this._bgFileKey = background.BgFileKey;
            using (Image backgroundImage = FileImageHelper.ImageFromFile(this._bgFilePath))
            {
                this._width = backgroundImage.Width;
                this._height = backgroundImage.Height;
                // The bevel sits 3 pixels inside the edge, or on the edge for images 16 pixels
                // wide or less. For example, a 40x20 background gives left 3, right 36, top 3 and
                // bottom 16.
                int inset = 3;
                if (this._width <= 0x10)
                {
                    inset = 0;
                }
                int left = inset;
                int right = (this._width - 1) - inset;
                int top = inset;
                int bottom = (this._height - 1) - inset;
                Color lightColor = ImageHelper.GetColor("#ffffff");
                Color darkColor = ImageHelper.GetColor("#808080");
                Pen lightPen = new Pen(lightColor, 1f);
                Pen darkPen = new Pen(darkColor, 1f);
                using (Image image = new Bitmap(backgroundImage, this._width, this._height))
                {
                    using (Graphics graphics = Graphics.FromImage(image))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = SmoothingMode.HighQuality;
                        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        graphics.CompositingQuality = CompositingQuality.HighQuality;
                        // Once the second test holds, the first adds nothing, so only the over
                        // state gets the bevel. The dark lines start one pixel in so they leave
                        // the light corner pixels in place.
                        if (!stateKey.Equals(DynImageBuilder.OFF_KEY) && stateKey.Equals(DynImageBuilder.OVER_KEY))
                        {
                            graphics.DrawLine(lightPen, left, top, left, bottom);
                            graphics.DrawLine(lightPen, left, top, right, top);
                            graphics.DrawLine(darkPen, right, top + 1, right, bottom);
                            graphics.DrawLine(darkPen, left + 1, bottom, right, bottom);
                        }
                        DynImageBuilder.SaveToFile(context, image, outputFile);
                    }
                }
            }
        }

        /// <summary>
        /// A null Key adds no extra segment to the generated file names.
        /// </summary>
        protected override string Key =>
            null;

        protected override bool UseSeparateBackgroundImage() =>
            false;
    }
}

/*
 * Builds a five-star rating strip as a dynamic image. Key and FillMetaInfo expose the stored mark
 * as text. CreateImage reads three star images from the rendering context, draws full, half and
 * empty stars side by side on one canvas, records the canvas size and writes the image to the
 * output file. Mark must be set before the build.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Tags.Render.Helpers
{
	/// <summary>
	/// Dynamic image that represents stars which mark can be changed at runtime
	/// </summary>
	public class StarImageBuilder : DynImageBuilder
	{
		private double _mark;

		/// <summary>
		/// Set the image mark before it is build or rebuild
		/// </summary>
		public double Mark
		{
			set
			{
				this._mark = value;
			}
		}

		protected override bool UseSeparateBackgroundImage()
		{
			return false;
		}

		protected override void PreRenderInit()
		{
		}

		protected override string Key
		{
			get
			{
				// The state key is the mark as text, so each distinct mark has its own key.
				return "" + this._mark;
			}
		}

		protected override void FillMetaInfo(FileMetaInfo fmInfo, string stateKey)
		{
			fmInfo.SetProperties("mark", "" + this._mark);
		}

		protected override void CreateImage(RenderingContext context, string stateKey, string stateKeyBis, string outputFile)
		{
			// The entries are found by adding 1, 2 and 3 to ImageKey. The "1" image fills the
			// empty slots and sets the slot size, "2" is the half star and "3" is the full star.
			FileEntry starEnabled = context.TryGetFileEntry(ImageKey + "1");
			FileEntry halfStarEnabled = context.TryGetFileEntry(ImageKey + "2");
			FileEntry fullStarEnabled = context.TryGetFileEntry(ImageKey + "3");

			using (Image img = FileImageHelper.ImageFromFile(starEnabled.LocalPath))
			{
				int imgWidth = img.Width;
				int imgHeight = img.Height;

				// A reported size of -1 falls back to 12 pixels.
				if (imgWidth == -1)
				{
					imgWidth = 12;
				}

				if (imgHeight == -1)
				{
					imgHeight = 12;
				}

				using (Image concat = new Bitmap(imgWidth * 5, imgHeight))
				{
					// Example with slot width w: mark 3.5 gives three full stars at x 0, w and 2w,
					// a half star at 3w and one empty star at 4w. Any fractional part, even 0.1,
					// counts as a half star. Marks from 0 to 5 fill the five slots exactly.
					int iFullStars = (int)this._mark;
					bool halfStar = (this._mark % 1) > 0;
					int iEmptyStars = 5 - iFullStars - ((halfStar) ? 1 : 0);

					using (Graphics g2d = Graphics.FromImage(concat))
					{
						g2d.InterpolationMode = InterpolationMode.HighQualityBicubic;
						g2d.SmoothingMode = SmoothingMode.HighQuality;
						g2d.PixelOffsetMode = PixelOffsetMode.HighQuality;
						g2d.CompositingQuality = CompositingQuality.HighQuality;

						if (iFullStars > 0)
						{
							using (Image imgFullStarEnabled = FileImageHelper.ImageFromFile(fullStarEnabled.LocalPath))
							{
								for (int i = 0; i < iFullStars; i++)
								{
									g2d.DrawImage(imgFullStarEnabled, imgWidth * i, 0, imgWidth, imgHeight);
								}
							}
						}

						if (halfStar)
						{
							using (Image imgHalfStarEnabled = FileImageHelper.ImageFromFile(halfStarEnabled.LocalPath))
							{
								g2d.DrawImage(imgHalfStarEnabled, imgWidth * iFullStars, 0, imgWidth, imgHeight);
							}
						}

						if (iEmptyStars > 0)
						{
							for (int i = 0; i < iEmptyStars; i++)
							{
								g2d.DrawImage(img, (halfStar ? imgWidth * iFullStars + imgWidth : imgWidth * iFullStars) + (i * imgWidth), 0, imgWidth, imgHeight);
							}
						}
					}

					_width = imgWidth * 5;
					_height = imgHeight;

					DynImageBuilder.SaveToFile(context, concat, outputFile);
				}
			}
		}
	}
}

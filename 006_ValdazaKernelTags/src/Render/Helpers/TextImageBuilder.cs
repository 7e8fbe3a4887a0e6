/*
 * Renders a text label onto a background image and saves the result as a file, producing one image
 * for the off state and others for the remaining states. CreateImage chooses a background,
 * key-based for RESIZE_KEY_BASED and standard otherwise. It sizes the canvas by resize mode,
 * shortens the text until it fits, places it by align and valign, and draws it in the colour for
 * the state. Key hashes the prompt, and FillMetaInfo records the settings that shape the output.
 * Setters ignore null, so the field defaults stay in force.
 */
using System; 

using System.Drawing; 
using System.Drawing.Text;
using System.Drawing.Drawing2D; 
using System.Drawing.Imaging; 

using Valdera.Kernel.Core;

using Valdaza.Kernel.Tools.StringHelpers;
using Valdaza.Kernel.Tools.Image;

using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.FileManager; 
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Tags.Render.Helpers
{
	#region -
	public class TextImageBuilder : DynImageBuilder
	{
		#region
		/// <summary>
		/// Resize modes. NONE keeps the background size and FIX uses _width and _height. AUTO
		/// scales from the text metrics and clamps between the min and max fields. KEY_BASED picks
		/// the first background that is wide enough.
		/// </summary>
		public static readonly int RESIZE_NONE = 0;
		public static readonly int RESIZE_FIX = 1;
		public static readonly int RESIZE_AUTO = 2;
		public static readonly int RESIZE_KEY_BASED = 3;
		#endregion

		#region
		public string Prompt { set { _prompt = value; } }
		/// <summary>
		/// The family name is mapped through ImageHelper.GetFontMapping before it is used to build
		/// the font.
		/// </summary>
		public string FontFamilly { set { if (value != null) _fontFamily = ImageHelper.GetFontMapping(value); } }
		public string FontSize { set { if (value != null) _fontSize = value; } }
		public string FontStyle { get { return _fontStyle; } set { if (value != null) _fontStyle = value; } }
		public string FontWeight { set { if (value != null) _fontWeight = value; } }
		public string FontColor { set { if (value != null) _fontColor = value; } }
		public string FontColorButtonOver { set { if (value != null) _fontButtonOverColor = value; } }
		public string VAlign { set { if (value != null) _valign = value; } }
		public string Align { set { if (value != null) _align = value; } }
		public int ResizeMode { set { _resizeMode = value; } }
		public double HScale { set { _hscale = value; } }
		public double WScale { set { _wscale = value; } }
		#endregion

		#region Build
		protected override bool UseSeparateBackgroundImage()
		{
			return true;
		}

		protected override void PreRenderInit()
		{
			// Without a distinct over colour, every state uses the normal font colour.
			if (_fontButtonOverColor == null)
				_fontButtonOverColor = _fontColor;
		}

		protected override String Key
		{
			get
			{
				// The key is the absolute hash of the prompt written in decimal, and a null prompt
				// gives a null key.
				if (_prompt != null)
					return Math.Abs(_prompt.GetHashCode()) + "";

				return null;
			}
		}

		protected override void FillMetaInfo(FileMetaInfo fmInfo, string stateKey)
		{
			fmInfo.SetProperties("prompt", _prompt);
			fmInfo.SetProperties("fontFamily", _fontFamily);
			fmInfo.SetProperties("fontSize", _fontSize);
			fmInfo.SetProperties("fontStyle", _fontStyle);
			fmInfo.SetProperties("fontWeight", _fontWeight);

			// The off state records the normal colour and every other state records the over
			// colour, the same choice CreateImage makes.
			if (stateKey.Equals(OFF_KEY))
				fmInfo.SetProperties("fontColor", _fontColor);
			else
				fmInfo.SetProperties("fontColor", _fontButtonOverColor);
			fmInfo.SetProperties("valign", _valign);
			fmInfo.SetProperties("align", _align);

			fmInfo.SetProperties("resizeMode", _resizeMode + "");
		}

		/// <summary>
		/// Walks the candidates mask, mask2, mask3 and so on, trying stateKey and then stateKeyBis
		/// for each. From the second candidate on, the entry's theme name and colour must match the
		/// session's. The walk stops at the first missing or mismatched candidate and returns the
		/// last accepted one, or null if none was accepted so that the caller falls back to the
		/// standard background. It also stops early at a candidate wider than fontW*_wscale. For
		/// example, with fontW 100 the width must exceed 110: if mask is 90 wide and mask2 is 120
		/// wide, mask2 is returned.
		/// </summary>
		private BgGetResult _getKeyBased(RenderingContext context, string stateKey, string stateKeyBis, int fontW)
		{
			FileEntry refList = null;
			string refPath = null;

			String mask = ImageKey;
			string sThemeName = context.Session.ThemeName;
			string sThemeColor = context.Session.ThemeColor;

			if (sThemeName != null)
				sThemeName = sThemeName.ToLower();

			if (sThemeColor != null)
				sThemeColor = sThemeColor.ToLower();

			for (int num = 1; ; num++)
			{
 
				string key = num > 1 ? mask + num : mask;  
				string mkey = key + stateKey;
 
				FileEntry fic = context.TryGetFileEntry(mkey);
 				if (fic == null)
				{
					mkey = key + stateKeyBis;
					
					fic = context.TryGetFileEntry(mkey);
				}

				if (fic != null)
				{
					string thName = fic.ThemeName;
					string thColor = fic.ThemeColor;

					if (thName != null)
						thName = thName.ToLower();

					if (thColor != null)
						thColor = thColor.ToLower();

					if (num > 1)
					{
						if (!_equals(sThemeName, thName, false) || !_equals(sThemeColor, thColor, true))
						{
							fic = null;
						}
					}
 				}

				if (fic == null)
				{
					if (refList == null)
						return null;
					
					return new BgGetResult(refList, refList.LocalPath, refPath);
				}
 
				refList = fic;
				refPath = mkey;

				ImageInfo ii = fic.GetImageInfo(context);
				double imgLenTest = fontW * this._wscale;

				if (ii.Width > imgLenTest)
				{
					return new BgGetResult(refList, refList.LocalPath, refPath);
				}
			}
		}
 
		/// <summary>
		/// Two nulls match and one null does not. For colours, an entry value of "default" matches
		/// anything. Otherwise the comparison ignores case.
		/// </summary>
		private static bool _equals(string val1, string val2, bool isColor)
		{
			if (val1 == null && val2 == null)
				return true;

			if (val1 != null && val2 == null)
				return false;

			if (val1 == null && val2 != null)
				return false;

			if (isColor)
			{
				if (val2.ToLower().Equals("default"))
					return true;
			}

			return val1.ToLower().Equals(val2.ToLower());
		}
		
		private System.Drawing.FontStyle _getFontStyle()
		{
			// Italic is checked first, so italic text is never also bold.
			if (_fontStyle.ToLower().Equals("italic"))
				return System.Drawing.FontStyle.Italic;

			if (_fontWeight.ToLower().Equals("bold"))
				return System.Drawing.FontStyle.Bold;

			return System.Drawing.FontStyle.Regular;
		}

		private int _getX(int w, ImageHelper.TextMetrics textMetrics)
		{
			// Center centres the measured text. Left and right offset by half the margin that
			// _wscale adds. For example, with w=110 and _wscale=1.1 the margin is 10, so left
			// gives x=5 and right gives 110-textWidth-5.
			if (_align.ToLower().Equals("center"))
				return (int)((w-textMetrics.Width)/2d);
			
			if (_align.ToLower().Equals("left"))
				return (int)((w - (w/_wscale))/2);

			if (_align.ToLower().Equals("right"))
			{
				double a = (w - (w / _wscale));
				return w - textMetrics.Width - (int)(a/2d);
			}

			throw new UbiException("bad align: " + _align);
		}

		private int _getY(int h, ImageHelper.TextMetrics textMetrics)
		{
			if (_valign.ToLower().Equals("baseline"))
				return h*textMetrics.Ascent/textMetrics.Height - textMetrics.Ascent;
			
			if (_valign.ToLower().Equals("middle"))
				return h/2;

			if (_valign.ToLower().Equals("absmiddle"))
				return (h - textMetrics.Height)/2;

			if (_valign.ToLower().Equals("top"))
				return 0;

			if (_valign.ToLower().Equals("bottom"))
				return h - textMetrics.Height;

			throw new UbiException("bad valign: " + _valign);
		}

		protected override void CreateImage(RenderingContext context, string stateKey, string stateKeyBis,string outputFile)
		{
			string	fcColor = _fontButtonOverColor;
			
			if (stateKey.Equals(OFF_KEY))
				fcColor = this._fontColor;

			System.Drawing.FontStyle fontStyle = _getFontStyle();
			// The size string is stripped by ValdazaElement.StripFontSize before it is parsed and
			// used as a point size.
			int fsize = UbiInteger.Parse(ValdazaElement.StripFontSize(this._fontSize));
			System.Drawing.Font font = new System.Drawing.Font(_fontFamily, fsize, fontStyle, GraphicsUnit.Point);
			ImageHelper.TextMetrics	ftm = new ImageHelper.TextMetrics(font, _prompt);
			
			int ftxLen = _prompt == null ? 0 : _prompt.Length;
			// An empty or null prompt forces RESIZE_NONE, so the background keeps its own size.
			if (ftxLen == 0)
				_resizeMode = RESIZE_NONE;

			BgGetResult bgGetRs = null;

			if (_resizeMode == RESIZE_KEY_BASED)
				bgGetRs = _getKeyBased(context, stateKey, stateKeyBis, ftm.Width);

			// The standard background is used both for non-key-based modes and when the key-based
			// search found nothing.
			if (bgGetRs == null)
				bgGetRs = _getStdBased(context, stateKey, stateKeyBis);

			this._bgFilePath = bgGetRs.BgFilePath;
			this._bgFileKey = bgGetRs.BgFileKey;

			using (Image img = Valdaza.Kernel.Core.Core.FileImageHelper.ImageFromFile(_bgFilePath))
			{					
				int w = img.Width;
				int h = img.Height;

				// A width or height of -1 falls back to 82 by 25.
				if (w == -1)w = 82;
				if (h == -1)h = 25;

				if (_resizeMode == RESIZE_FIX)
				{
					w = this._width;
					h = this._height;
				}
				else if (_resizeMode == RESIZE_AUTO)
				{
					// With the default scales, text measuring 100 by 15 gives h=18, which is
					// raised to the minimum 25, and w=110.
					h = (int)(ftm.Height*_hscale);
					w = (int)(ftm.Width*_wscale);

					if (h < _hmin) h = _hmin;
					if (w < _wmin) w = _wmin;

					if (h > _hmax) h = _hmax;
					if (w > _wmax) w = _wmax;
				}

				using (System.Drawing.Bitmap img2 = new System.Drawing.Bitmap(img, w, h))
				{
					if (_prompt != null)
					{
						string ftxt = _prompt;

						// The text area is w/_wscale wide. Each pass cuts the length in proportion
						// to the overflow: 20 characters measuring 150 in an area 100 wide become
						// 13, and the loop re-measures until the text fits.
						int imgLen = (int)(w / this._wscale);

						while (ftm.Width > imgLen)
						{
							ftxLen = ftxLen*imgLen/ftm.Width;
							ftxt = UbiString.SubString(ftxt, 0, ftxLen);
							ftm = new ImageHelper.TextMetrics(font, ftxt);
						}

						float posX = this._getX(w, ftm);
						float posY = this._getY(h, ftm);

						System.Drawing.Brush txBrush = new System.Drawing.SolidBrush(ImageHelper.GetColor(fcColor));
						using (System.Drawing.Graphics process = System.Drawing.Graphics.FromImage(img2))
						{							
							process.InterpolationMode = InterpolationMode.HighQualityBicubic;
							process.SmoothingMode = SmoothingMode.HighQuality;
							process.PixelOffsetMode = PixelOffsetMode.HighQuality;
							process.CompositingQuality = CompositingQuality.HighQuality;
							process.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
							process.DrawString(ftxt, font, txBrush, posX, posY);
						}
					}

					// The final size is kept in _width and _height after drawing, so it reflects
					// the image actually saved.
					this._width = w;
					this._height = h;
					SaveToFile(context, img2, outputFile);
				}
			}
		}
		#endregion

		#region Fields
		string _prompt;
		int _resizeMode;
		string _fontButtonOverColor;

		/// <summary>
		/// Default scales are 1.1 for width and 1.2 for height. AUTO sizes by them, the fitting
		/// loop divides by _wscale, and the key-based search multiplies by it.
		/// </summary>
		double _wscale = 1.1;
		double _hscale = 1.2;

		/// <summary>
		/// Bounds that apply only in RESIZE_AUTO.
		/// </summary>
		readonly int _wmax = 2000;
		readonly int _hmax = 2000;

		readonly int _wmin = 80;
		readonly int _hmin = 25;

		string _fontFamily = "System";
		string _fontSize = "14";
		string _fontStyle = "normal";
		string _fontWeight = "normal";
		string _fontColor = "#000000";
		string _valign = "absmiddle";
		string _align = "center";
		#endregion
	}
	#endregion
}

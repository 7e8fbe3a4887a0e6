/*
 * Exposes each style setting of the element as a typed property that reads and writes Storage,
 * keyed by the matching descriptor on the shared static FACTORY. Free-text settings such as
 * colors, sizes, margins and borders are stored as strings exactly as given. Enum settings are
 * stored as their int value or as null, and are cast back to the nullable enum when read. Every
 * setter writes Storage first and only then calls Refresh. The Category, TypeConverter, Editor and
 * Browsable attributes only shape how each property appears in a PropertyGrid-style designer; they
 * do not change what is stored.
 */
using System.ComponentModel;
using System.Reflection;
using Valdaza.Kernel.Core;
using Valdera.Kernel;
using Valdera.Kernel.Meta;
using Valdera.Desktop.Design;
using Valdera.Kernel.Domains;
using Sage.Shared.Core;
using Valdaza.Kernel.Tags.Enum;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using System.Runtime.CompilerServices;
using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.Tags.Style
{
	public sealed partial class ValdazaStyleElement : ValdazaElement
	{
		#region Properties
		/// <summary>
		/// Shows the nullable-enum pattern that every enum-typed property in this partial follows:
		/// null clears the stored value, and any other value is kept as an int under this
		/// property's own descriptor.
		/// </summary>
		[Category("Position")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaAlignEnum? Align
		{
			// The stored value must be null or a boxed integer matching the enum for this cast to
			// succeed, and null reads back as a null Align. A stored value of an unrelated type,
			// such as a string, would make the cast throw InvalidCastException.
			get { return (ValdazaAlignEnum?)Storage.GetProperty(FACTORY.AlignProperty); }
			// When IsNull reports the value as null, null is written; otherwise the enum is
			// converted to int first, so an Align whose underlying value is 2 is stored as the
			// boxed int 2. Refresh runs after either branch, once the store has been updated.
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.AlignProperty, null); else Storage.SetProperty(FACTORY.AlignProperty, (int)value); Refresh();}
		}
		
		/// <summary>
		/// Uses the same int-or-null storage as Align but its own descriptor, so vertical and
		/// horizontal alignment never overwrite each other.
		/// </summary>
		[Category("Position")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaVAlignEnum? Valign
		{
			get { return (ValdazaVAlignEnum?)Storage.GetProperty(FACTORY.ValignProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.ValignProperty, null); else Storage.SetProperty(FACTORY.ValignProperty, (int)value); Refresh();}
		}
		
		/// <summary>
		/// String settings pass straight through to Storage. No format check is done here, so any
		/// text, including null or an empty string, is written as given. UbiColorEditor only
		/// affects how the value is edited in the designer.
		/// </summary>
		[Category("Format")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Color
		{
			get { return (string)Storage.GetProperty(FACTORY.ColorProperty); }
			set {  Storage.SetProperty(FACTORY.ColorProperty, value); Refresh();}
		}
		
		[Category("Format")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string BgColor
		{
			get { return (string)Storage.GetProperty(FACTORY.BgColorProperty); }
			set {  Storage.SetProperty(FACTORY.BgColorProperty, value); Refresh();}
		}
		
		/// <summary>
		/// Has no Category attribute, so a PropertyGrid lists it under the default Misc group
		/// rather than with the Format settings. The same holds for FontSize, CaptionFontFamily and
		/// CaptionFontSize.
		/// </summary>
		public string FontFamily
		{
			get { return (string)Storage.GetProperty(FACTORY.FontFamilyProperty); }
			set {  Storage.SetProperty(FACTORY.FontFamilyProperty, value); Refresh();}
		}
		
		public string FontSize
		{
			get { return (string)Storage.GetProperty(FACTORY.FontSizeProperty); }
			set {  Storage.SetProperty(FACTORY.FontSizeProperty, value); Refresh();}
		}
		
		[Category("Format")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaFontStyleEnum? FontStyle
		{
			get { return (ValdazaFontStyleEnum?)Storage.GetProperty(FACTORY.FontStyleProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.FontStyleProperty, null); else Storage.SetProperty(FACTORY.FontStyleProperty, (int)value); Refresh();}
		}
		
		[Category("Format")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaFontWeightEnum? FontWeight
		{
			get { return (ValdazaFontWeightEnum?)Storage.GetProperty(FACTORY.FontWeightProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.FontWeightProperty, null); else Storage.SetProperty(FACTORY.FontWeightProperty, (int)value); Refresh();}
		}
		
		/// <summary>
		/// Typed with the text-decoration enum even though its name speaks of underline; it is
		/// stored the same int-or-null way as the other enums.
		/// </summary>
		[Category("Format")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaTextDecorationEnum? FontUnderline
		{
			get { return (ValdazaTextDecorationEnum?)Storage.GetProperty(FACTORY.FontUnderlineProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.FontUnderlineProperty, null); else Storage.SetProperty(FACTORY.FontUnderlineProperty, (int)value); Refresh();}
		}
		
		[Category("Format")]
		public string TextIndent
		{
			get { return (string)Storage.GetProperty(FACTORY.TextIndentProperty); }
			set {  Storage.SetProperty(FACTORY.TextIndentProperty, value); Refresh();}
		}
		
		/// <summary>
		/// Uses the same enum as Align but its own TextAlignProperty descriptor, so setting one
		/// leaves the other unchanged.
		/// </summary>
		[Category("Format")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaAlignEnum? TextAlign
		{
			get { return (ValdazaAlignEnum?)Storage.GetProperty(FACTORY.TextAlignProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.TextAlignProperty, null); else Storage.SetProperty(FACTORY.TextAlignProperty, (int)value); Refresh();}
		}
		
		[Category("Format")]
		public string TextShadow
		{
			get { return (string)Storage.GetProperty(FACTORY.TextShadowProperty); }
			set {  Storage.SetProperty(FACTORY.TextShadowProperty, value); Refresh();}
		}
		
		/// <summary>
		/// UbiFileEditor is the UITypeEditor the designer uses for this property; what Storage
		/// receives is still a plain string.
		/// </summary>
		[Category("TableLook")]
		[Editor(typeof(UbiFileEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string BackGroundImage
		{
			get { return (string)Storage.GetProperty(FACTORY.BackGroundImageProperty); }
			set {  Storage.SetProperty(FACTORY.BackGroundImageProperty, value); Refresh();}
		}
		
		[Category("TableLook")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaBackgroundRepeatEnum? BackGroundRepeat
		{
			get { return (ValdazaBackgroundRepeatEnum?)Storage.GetProperty(FACTORY.BackGroundRepeatProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.BackGroundRepeatProperty, null); else Storage.SetProperty(FACTORY.BackGroundRepeatProperty, (int)value); Refresh();}
		}
		
		/// <summary>
		/// LineHeight, Width and Height are grouped under TableSize in the designer, but like the
		/// other strings they are stored without parsing or unit checks.
		/// </summary>
		[Category("TableSize")]
		public string LineHeight
		{
			get { return (string)Storage.GetProperty(FACTORY.LineHeightProperty); }
			set {  Storage.SetProperty(FACTORY.LineHeightProperty, value); Refresh();}
		}
		
		[Category("TableSize")]
		public string Width
		{
			get { return (string)Storage.GetProperty(FACTORY.WidthProperty); }
			set {  Storage.SetProperty(FACTORY.WidthProperty, value); Refresh();}
		}
		
		[Category("TableSize")]
		public string Height
		{
			get { return (string)Storage.GetProperty(FACTORY.HeightProperty); }
			set {  Storage.SetProperty(FACTORY.HeightProperty, value); Refresh();}
		}
		
		/// <summary>
		/// The caption, footer, alternate-row and standard-row colors below each have their own
		/// descriptor. Nothing in this partial combines them or falls back from one to another.
		/// </summary>
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string CaptionBgColor
		{
			get { return (string)Storage.GetProperty(FACTORY.CaptionBgColorProperty); }
			set {  Storage.SetProperty(FACTORY.CaptionBgColorProperty, value); Refresh();}
		}
		
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string CaptionColor
		{
			get { return (string)Storage.GetProperty(FACTORY.CaptionColorProperty); }
			set {  Storage.SetProperty(FACTORY.CaptionColorProperty, value); Refresh();}
		}
		
		public string CaptionFontFamily
		{
			get { return (string)Storage.GetProperty(FACTORY.CaptionFontFamilyProperty); }
			set {  Storage.SetProperty(FACTORY.CaptionFontFamilyProperty, value); Refresh();}
		}
		
		public string CaptionFontSize
		{
			get { return (string)Storage.GetProperty(FACTORY.CaptionFontSizeProperty); }
			set {  Storage.SetProperty(FACTORY.CaptionFontSizeProperty, value); Refresh();}
		}
		
		/// <summary>
		/// The caption font enums reuse the body font enum types but sit under TableFormat, and
		/// each keeps its own stored value.
		/// </summary>
		[Category("TableFormat")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaFontStyleEnum? CaptionFontStyle
		{
			get { return (ValdazaFontStyleEnum?)Storage.GetProperty(FACTORY.CaptionFontStyleProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.CaptionFontStyleProperty, null); else Storage.SetProperty(FACTORY.CaptionFontStyleProperty, (int)value); Refresh();}
		}
		
		[Category("TableFormat")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaFontWeightEnum? CaptionFontWeight
		{
			get { return (ValdazaFontWeightEnum?)Storage.GetProperty(FACTORY.CaptionFontWeightProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.CaptionFontWeightProperty, null); else Storage.SetProperty(FACTORY.CaptionFontWeightProperty, (int)value); Refresh();}
		}
		
		[Category("TableFormat")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaTextDecorationEnum? CaptionFontUnderline
		{
			get { return (ValdazaTextDecorationEnum?)Storage.GetProperty(FACTORY.CaptionFontUnderlineProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.CaptionFontUnderlineProperty, null); else Storage.SetProperty(FACTORY.CaptionFontUnderlineProperty, (int)value); Refresh();}
		}
		
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string FooterBgColor
		{
			get { return (string)Storage.GetProperty(FACTORY.FooterBgColorProperty); }
			set {  Storage.SetProperty(FACTORY.FooterBgColorProperty, value); Refresh();}
		}
		
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string FooterColor
		{
			get { return (string)Storage.GetProperty(FACTORY.FooterColorProperty); }
			set {  Storage.SetProperty(FACTORY.FooterColorProperty, value); Refresh();}
		}
		
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string AlternateRowBgColor
		{
			get { return (string)Storage.GetProperty(FACTORY.AlternateRowBgColorProperty); }
			set {  Storage.SetProperty(FACTORY.AlternateRowBgColorProperty, value); Refresh();}
		}
		
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string AlternateRowColor
		{
			get { return (string)Storage.GetProperty(FACTORY.AlternateRowColorProperty); }
			set {  Storage.SetProperty(FACTORY.AlternateRowColorProperty, value); Refresh();}
		}
		
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string StandardRowBgColor
		{
			get { return (string)Storage.GetProperty(FACTORY.StandardRowBgColorProperty); }
			set {  Storage.SetProperty(FACTORY.StandardRowBgColorProperty, value); Refresh();}
		}
		
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string StandardRowColor
		{
			get { return (string)Storage.GetProperty(FACTORY.StandardRowColorProperty); }
			set {  Storage.SetProperty(FACTORY.StandardRowColorProperty, value); Refresh();}
		}
		
		/// <summary>
		/// Browsable(false) hides this property from the designer grid. Code can still read and
		/// write it through Storage, and its setter still calls Refresh.
		/// </summary>
		[Browsable(false)]
		[Category("Format")]
		public string Position
		{
			get { return (string)Storage.GetProperty(FACTORY.PositionProperty); }
			set {  Storage.SetProperty(FACTORY.PositionProperty, value); Refresh();}
		}
		
		/// <summary>
		/// Padding and its four side properties are independent strings; this code neither splits
		/// the shorthand into sides nor merges the sides into it.
		/// </summary>
		[Category("Format")]
		public string Padding
		{
			get { return (string)Storage.GetProperty(FACTORY.PaddingProperty); }
			set {  Storage.SetProperty(FACTORY.PaddingProperty, value); Refresh();}
		}
		
		[Category("Format")]
		public string PaddingLeft
		{
			get { return (string)Storage.GetProperty(FACTORY.PaddingLeftProperty); }
			set {  Storage.SetProperty(FACTORY.PaddingLeftProperty, value); Refresh();}
		}
		
		[Category("Format")]
		public string PaddingRight
		{
			get { return (string)Storage.GetProperty(FACTORY.PaddingRightProperty); }
			set {  Storage.SetProperty(FACTORY.PaddingRightProperty, value); Refresh();}
		}
		
		[Category("Format")]
		public string PaddingTop
		{
			get { return (string)Storage.GetProperty(FACTORY.PaddingTopProperty); }
			set {  Storage.SetProperty(FACTORY.PaddingTopProperty, value); Refresh();}
		}
		
		[Category("Format")]
		public string PaddingBottom
		{
			get { return (string)Storage.GetProperty(FACTORY.PaddingBottomProperty); }
			set {  Storage.SetProperty(FACTORY.PaddingBottomProperty, value); Refresh();}
		}
		
		/// <summary>
		/// Border, BorderColor, the four side borders, BorderRadius and BoxShadow are all separate
		/// string entries under TableSize, so setting one never clears or changes another.
		/// </summary>
		[Category("TableSize")]
		public string Border
		{
			get { return (string)Storage.GetProperty(FACTORY.BorderProperty); }
			set {  Storage.SetProperty(FACTORY.BorderProperty, value); Refresh();}
		}
		
		/// <summary>
		/// Margin and its four side properties follow the same independent-string rule as Padding,
		/// but they are grouped under Position.
		/// </summary>
		[Category("Position")]
		public string Margin
		{
			get { return (string)Storage.GetProperty(FACTORY.MarginProperty); }
			set {  Storage.SetProperty(FACTORY.MarginProperty, value); Refresh();}
		}
		
		[Category("Position")]
		public string MarginLeft
		{
			get { return (string)Storage.GetProperty(FACTORY.MarginLeftProperty); }
			set {  Storage.SetProperty(FACTORY.MarginLeftProperty, value); Refresh();}
		}
		
		[Category("Position")]
		public string MarginRight
		{
			get { return (string)Storage.GetProperty(FACTORY.MarginRightProperty); }
			set {  Storage.SetProperty(FACTORY.MarginRightProperty, value); Refresh();}
		}
		
		[Category("Position")]
		public string MarginTop
		{
			get { return (string)Storage.GetProperty(FACTORY.MarginTopProperty); }
			set {  Storage.SetProperty(FACTORY.MarginTopProperty, value); Refresh();}
		}
		
		[Category("Position")]
		public string MarginBottom
		{
			get { return (string)Storage.GetProperty(FACTORY.MarginBottomProperty); }
			set {  Storage.SetProperty(FACTORY.MarginBottomProperty, value); Refresh();}
		}
		
		[Category("TableSize")]
		[Editor(typeof(Valdera.Desktop.Design.UbiColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string BorderColor
		{
			get { return (string)Storage.GetProperty(FACTORY.BorderColorProperty); }
			set {  Storage.SetProperty(FACTORY.BorderColorProperty, value); Refresh();}
		}
		
		[Category("TableSize")]
		public string BorderTop
		{
			get { return (string)Storage.GetProperty(FACTORY.BorderTopProperty); }
			set {  Storage.SetProperty(FACTORY.BorderTopProperty, value); Refresh();}
		}
		
		[Category("TableSize")]
		public string BorderBottom
		{
			get { return (string)Storage.GetProperty(FACTORY.BorderBottomProperty); }
			set {  Storage.SetProperty(FACTORY.BorderBottomProperty, value); Refresh();}
		}
		
		[Category("TableSize")]
		public string BorderLeft
		{
			get { return (string)Storage.GetProperty(FACTORY.BorderLeftProperty); }
			set {  Storage.SetProperty(FACTORY.BorderLeftProperty, value); Refresh();}
		}
		
		[Category("TableSize")]
		public string BorderRight
		{
			get { return (string)Storage.GetProperty(FACTORY.BorderRightProperty); }
			set {  Storage.SetProperty(FACTORY.BorderRightProperty, value); Refresh();}
		}
		
		[Category("TableSize")]
		public string BorderRadius
		{
			get { return (string)Storage.GetProperty(FACTORY.BorderRadiusProperty); }
			set {  Storage.SetProperty(FACTORY.BorderRadiusProperty, value); Refresh();}
		}
		
		[Category("TableSize")]
		public string BoxShadow
		{
			get { return (string)Storage.GetProperty(FACTORY.BoxShadowProperty); }
			set {  Storage.SetProperty(FACTORY.BoxShadowProperty, value); Refresh();}
		}
		
		/// <summary>
		/// Holds an enum-valued background position, stored as an int or null like the other
		/// nullable enums; its descriptor is the last one created in the Factory constructor.
		/// </summary>
		[Category("TableLook")]
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public ValdazaBackgroundPositionEnum? BackGroundPosition
		{
			get { return (ValdazaBackgroundPositionEnum?)Storage.GetProperty(FACTORY.BackGroundPositionProperty); }
			set {  if (value.IsNull()) Storage.SetProperty(FACTORY.BackGroundPositionProperty, null); else Storage.SetProperty(FACTORY.BackGroundPositionProperty, (int)value); Refresh();}
		}
		
		#endregion
	}
}

/*
 * Defines the style element and its Factory, the descriptor object that every instance shares
 * through the static FACTORY field. The Factory constructor creates one UbiValdazaProperty per
 * style setting, each bound to the factory with two names and a value domain. The property
 * accessors in the other partial reach Storage through these descriptors as FACTORY.XProperty.
 * CreateObject builds a new element for a given parent, and the element constructor passes FACTORY
 * to the base class. The remaining overrides report editability and the resource type, and leave
 * compilation and operation propagation to the base element.
 */
using System;
using System.ComponentModel;
using Valdaza.Kernel.Core;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Desktop.Design;
using Valdera.Kernel.Domains;
using Sage.Shared.Core;
using Valdaza.Kernel.Tags.Enum;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using System.Runtime.CompilerServices;
using Valdaza.Kernel.Core.CoreElements;
using static Valdaza.Kernel.Core.Resource.ValdazaResourceStrings;

namespace Valdaza.Kernel.Tags.Style
{
	public sealed partial class ValdazaStyleElement : ValdazaElement
	{
		#region Fields
		/// <summary>
		/// Built by the static field initializer, so it exists before any instance constructor or
		/// property accessor reads it. The three strings go to the base Factory as name,
		/// valdazaTagName and valdazaTagPrefix, followed by the element type. Accessors read this
		/// field each time they are called, so they use whatever factory it holds at that moment.
		/// </summary>
		public static ValdazaStyleElement.Factory FACTORY = new ValdazaStyleElement.Factory("ValdazaStyleElement", "styleElement", "valdaza-style", typeof(ValdazaStyleElement));
		#endregion
		#region Properties
		/// <summary>
		/// Always true for this element, while Factory.IsEditEnabled always returns false; both are
		/// constants that do not depend on any state. ReadOnly and Browsable(false) keep this
		/// property out of the designer grid.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		public override bool IsElementEditable
		{
			get { return true; }
		}
		
		#endregion
		#region Functions
		#region ValdazaFactory
		/// <summary>
		/// Names the strings class by its full type name as a plain string, so the compiler does
		/// not catch it if that class is renamed or moved.
		/// </summary>
		[GlobalizedObjectAttribute("Valdaza.Kernel.Tags.Style.ValdazaStyleStringsBase")]
		public new class Factory : ValdazaElement.Factory
		{
			/// <summary>
			/// These descriptors are readonly, so each is assigned once in the constructor below
			/// and then shared by every element built with this factory. Storage entries are keyed
			/// by these instances.
			/// </summary>
			public readonly UbiValdazaProperty AlignProperty;
		 	public readonly UbiValdazaProperty ValignProperty;
		 	public readonly UbiValdazaProperty ColorProperty;
		 	public readonly UbiValdazaProperty BgColorProperty;
		 	public readonly UbiValdazaProperty FontFamilyProperty;
		 	public readonly UbiValdazaProperty FontSizeProperty;
		 	public readonly UbiValdazaProperty FontStyleProperty;
		 	public readonly UbiValdazaProperty FontWeightProperty;
		 	public readonly UbiValdazaProperty FontUnderlineProperty;
		 	public readonly UbiValdazaProperty TextIndentProperty;
		 	public readonly UbiValdazaProperty TextAlignProperty;
		 	public readonly UbiValdazaProperty BackGroundImageProperty;
		 	public readonly UbiValdazaProperty BackGroundRepeatProperty;
		 	public readonly UbiValdazaProperty LineHeightProperty;
		 	public readonly UbiValdazaProperty WidthProperty;
		 	public readonly UbiValdazaProperty HeightProperty;
		 	public readonly UbiValdazaProperty CaptionBgColorProperty;
		 	public readonly UbiValdazaProperty CaptionColorProperty;
		 	public readonly UbiValdazaProperty CaptionFontFamilyProperty;
		 	public readonly UbiValdazaProperty CaptionFontSizeProperty;
		 	public readonly UbiValdazaProperty CaptionFontStyleProperty;
		 	public readonly UbiValdazaProperty CaptionFontWeightProperty;
		 	public readonly UbiValdazaProperty CaptionFontUnderlineProperty;
		 	public readonly UbiValdazaProperty FooterBgColorProperty;
		 	public readonly UbiValdazaProperty FooterColorProperty;
		 	public readonly UbiValdazaProperty AlternateRowBgColorProperty;
		 	public readonly UbiValdazaProperty AlternateRowColorProperty;
		 	public readonly UbiValdazaProperty StandardRowBgColorProperty;
		 	public readonly UbiValdazaProperty StandardRowColorProperty;
		 	public readonly UbiValdazaProperty PositionProperty;
		 	public readonly UbiValdazaProperty PaddingProperty;
		 	public readonly UbiValdazaProperty PaddingLeftProperty;
		 	public readonly UbiValdazaProperty PaddingRightProperty;
		 	public readonly UbiValdazaProperty PaddingTopProperty;
		 	public readonly UbiValdazaProperty PaddingBottomProperty;
		 	public readonly UbiValdazaProperty BorderProperty;
		 	public readonly UbiValdazaProperty MarginProperty;
		 	public readonly UbiValdazaProperty MarginLeftProperty;
		 	public readonly UbiValdazaProperty MarginRightProperty;
		 	public readonly UbiValdazaProperty MarginTopProperty;
		 	public readonly UbiValdazaProperty MarginBottomProperty;
		 	public readonly UbiValdazaProperty BorderColorProperty;
		 	public readonly UbiValdazaProperty BorderTopProperty;
		 	public readonly UbiValdazaProperty BorderBottomProperty;
		 	public readonly UbiValdazaProperty BorderLeftProperty;
		 	public readonly UbiValdazaProperty BorderRightProperty;
		 	public readonly UbiValdazaProperty BorderRadiusProperty;
		 	public readonly UbiValdazaProperty BoxShadowProperty;
		 	public readonly UbiValdazaProperty TextShadowProperty;
		 	public readonly UbiValdazaProperty BackGroundPositionProperty;
			#region Functions
			/// <summary>
			/// The base constructor runs first, and then each descriptor is given this factory, two
			/// names and a domain. The two names are identical, differ only in casing, or use a
			/// hyphenated form, for example "fontSize" and "font-size", or "valign" and "vAlign".
			/// Free-text settings use UbiString.DefaultDomain. The assignment order differs
			/// slightly from the field order, with TextShadow after BorderRadius; this is harmless
			/// because readonly fields may be set in any order within the constructor.
			/// </summary>
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// Each enum descriptor here builds its domain by passing its C# enum type and true
				// to MakeDomain. Align and TextAlign each build their own domain from
				// ValdazaAlignEnum.
				AlignProperty = new UbiValdazaProperty(this, "align", "align", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaAlignEnum), true));
				ValignProperty = new UbiValdazaProperty(this, "valign", "vAlign", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaVAlignEnum), true));
				ColorProperty = new UbiValdazaProperty(this, "color", "color", UbiString.DefaultDomain);
				BgColorProperty = new UbiValdazaProperty(this, "bgColor", "bgcolor", UbiString.DefaultDomain);
				FontFamilyProperty = new UbiValdazaProperty(this, "fontFamily", "font-family", UbiString.DefaultDomain);
				FontSizeProperty = new UbiValdazaProperty(this, "fontSize", "font-size", UbiString.DefaultDomain);
				FontStyleProperty = new UbiValdazaProperty(this, "fontStyle", "font-style", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaFontStyleEnum), true));
				FontWeightProperty = new UbiValdazaProperty(this, "fontWeight", "font-weight", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaFontWeightEnum), true));
				FontUnderlineProperty = new UbiValdazaProperty(this, "fontUnderline", "font-underline", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaTextDecorationEnum), true));
				TextIndentProperty = new UbiValdazaProperty(this, "textIndent", "text-indent", UbiString.DefaultDomain);
				TextAlignProperty = new UbiValdazaProperty(this, "textAlign", "text-align", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaAlignEnum), true));
				BackGroundImageProperty = new UbiValdazaProperty(this, "backGroundImage", "background-image", UbiString.DefaultDomain);
				BackGroundRepeatProperty = new UbiValdazaProperty(this, "backGroundRepeat", "background-repeat", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaBackgroundRepeatEnum), true));
				LineHeightProperty = new UbiValdazaProperty(this, "lineHeight", "line-height", UbiString.DefaultDomain);
				WidthProperty = new UbiValdazaProperty(this, "width", "width", UbiString.DefaultDomain);
				HeightProperty = new UbiValdazaProperty(this, "height", "height", UbiString.DefaultDomain);
				CaptionBgColorProperty = new UbiValdazaProperty(this, "captionBgColor", "captionbgcolor", UbiString.DefaultDomain);
				CaptionColorProperty = new UbiValdazaProperty(this, "captionColor", "captioncolor", UbiString.DefaultDomain);
				CaptionFontFamilyProperty = new UbiValdazaProperty(this, "captionFontFamily", "caption-font-family", UbiString.DefaultDomain);
				CaptionFontSizeProperty = new UbiValdazaProperty(this, "captionFontSize", "caption-font-size", UbiString.DefaultDomain);
				CaptionFontStyleProperty = new UbiValdazaProperty(this, "captionFontStyle", "caption-font-style", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaFontStyleEnum), true));
				CaptionFontWeightProperty = new UbiValdazaProperty(this, "captionFontWeight", "caption-font-weight", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaFontWeightEnum), true));
				CaptionFontUnderlineProperty = new UbiValdazaProperty(this, "captionFontUnderline", "caption-font-underline", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaTextDecorationEnum), true));
				FooterBgColorProperty = new UbiValdazaProperty(this, "footerBgColor", "footerbgcolor", UbiString.DefaultDomain);
				FooterColorProperty = new UbiValdazaProperty(this, "footerColor", "footercolor", UbiString.DefaultDomain);
				AlternateRowBgColorProperty = new UbiValdazaProperty(this, "alternateRowBgColor", "alternaterowbgcolor", UbiString.DefaultDomain);
				AlternateRowColorProperty = new UbiValdazaProperty(this, "alternateRowColor", "alternaterowcolor", UbiString.DefaultDomain);
				StandardRowBgColorProperty = new UbiValdazaProperty(this, "standardRowBgColor", "standardrowbgcolor", UbiString.DefaultDomain);
				StandardRowColorProperty = new UbiValdazaProperty(this, "standardRowColor", "standardrowcolor", UbiString.DefaultDomain);
				PositionProperty = new UbiValdazaProperty(this, "position", "position", UbiString.DefaultDomain);
				PaddingProperty = new UbiValdazaProperty(this, "padding", "padding", UbiString.DefaultDomain);
				PaddingLeftProperty = new UbiValdazaProperty(this, "paddingLeft", "padding-left", UbiString.DefaultDomain);
				PaddingRightProperty = new UbiValdazaProperty(this, "paddingRight", "padding-right", UbiString.DefaultDomain);
				PaddingTopProperty = new UbiValdazaProperty(this, "paddingTop", "padding-top", UbiString.DefaultDomain);
				PaddingBottomProperty = new UbiValdazaProperty(this, "paddingBottom", "padding-bottom", UbiString.DefaultDomain);
				BorderProperty = new UbiValdazaProperty(this, "border", "border", UbiString.DefaultDomain);
				MarginProperty = new UbiValdazaProperty(this, "margin", "margin", UbiString.DefaultDomain);
				MarginLeftProperty = new UbiValdazaProperty(this, "marginLeft", "margin-left", UbiString.DefaultDomain);
				MarginRightProperty = new UbiValdazaProperty(this, "marginRight", "margin-right", UbiString.DefaultDomain);
				MarginTopProperty = new UbiValdazaProperty(this, "marginTop", "margin-top", UbiString.DefaultDomain);
				MarginBottomProperty = new UbiValdazaProperty(this, "marginBottom", "margin-bottom", UbiString.DefaultDomain);
				BorderColorProperty = new UbiValdazaProperty(this, "borderColor", "border-color", UbiString.DefaultDomain);
				BorderTopProperty = new UbiValdazaProperty(this, "borderTop", "border-top", UbiString.DefaultDomain);
				BorderBottomProperty = new UbiValdazaProperty(this, "borderBottom", "border-bottom", UbiString.DefaultDomain);
				BorderLeftProperty = new UbiValdazaProperty(this, "borderLeft", "border-left", UbiString.DefaultDomain);
				BorderRightProperty = new UbiValdazaProperty(this, "borderRight", "border-right", UbiString.DefaultDomain);
				BorderRadiusProperty = new UbiValdazaProperty(this, "borderRadius", "border-radius", UbiString.DefaultDomain);
				TextShadowProperty = new UbiValdazaProperty(this, "textShadow", "text-shadow", UbiString.DefaultDomain);
				BoxShadowProperty = new UbiValdazaProperty(this, "boxShadow", "box-shadow", UbiString.DefaultDomain);
				BackGroundPositionProperty = new UbiValdazaProperty(this, "backGroundPosition", "background-position", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaBackgroundPositionEnum), true));
			}
			
			/// <summary>
			/// Passes parent straight to the element constructor. That constructor pairs the new
			/// element with the static FACTORY, not with this factory instance.
			/// </summary>
			public override UbiSerializableObject CreateObject(object parent)
			{
				return new ValdazaStyleElement(parent);
			}
			
			#endregion
			#region Properties
			/// <summary>
			/// Returns false for the factory in every case, independently of the element's
			/// IsElementEditable.
			/// </summary>
			public override bool IsEditEnabled
			{
				get { return false; }
			}
			
			/// <summary>
			/// Reports the factory as concrete, which matches CreateObject returning a real
			/// instance.
			/// </summary>
			public override bool IsAbstract
			{
				get { return false; }
			}
			
			#endregion
		}
		
		#endregion
		#region Constructors
		/// <summary>
		/// Always passes the static FACTORY, so every element shares one set of descriptors no
		/// matter which factory object called CreateObject.
		/// </summary>
		public ValdazaStyleElement(object parent) : base(FACTORY, parent)
		{
		}
		
		#endregion
		#region Methods
		#region CompileExpression
		/// <summary>
		/// Adds nothing to the base compilation; the whole effect on compileContext comes from the
		/// base element.
		/// </summary>
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
		}
		
		#endregion
		
		#region PropagateOperationToExpression
		/// <summary>
		/// Returns the base result unchanged, so this element handles operations exactly as
		/// ValdazaElement does.
		/// </summary>
		public override bool PropagateOperationToExpression(Valdera.Kernel.Expressions.UbiOperation operation, Valdera.Kernel.Expressions.UbiOperationParameter parameter)
		{
			return base.PropagateOperationToExpression(operation, parameter);
		}
		
		#endregion
		
		#region ResourceType
		/// <summary>
		/// STYLE_RESOURCE comes from the static import of ValdazaResourceStrings, and the value is
		/// the same for every instance.
		/// </summary>
		public override string ResourceType
		{
			get { return STYLE_RESOURCE; }
		}
		
		#endregion
		#endregion
		#endregion
	}
}

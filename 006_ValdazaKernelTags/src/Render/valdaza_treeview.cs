/*
 * Defines the tree-view render element and the factory that creates it and declares its
 * attributes. Most text attributes live in object fields: the property setter parses the text,
 * CompileExpression later replaces each field with its compiled form, and the GetX(evalCtx)
 * methods evaluate it for rendering. xSpace, ySpace and the boolean flags are plain
 * auto-properties that are never parsed or compiled; the boolean getters unbox them and supply a
 * default when unset. PropagateOperationToExpression passes an operation over every compiled
 * field. GetTree picks the element's resource, or its data source as a fallback, and turns it into
 * a Tree.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Sage.Shared.Core;

using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tools.Collection;
using Valdaza.Kernel.Tags.Menu;

using Valdaza.Kernel.Tags.Menu.Helpers;

namespace Valdaza.Kernel.Tags.Render
{
	/// <summary>
    /// valdaza_treeview element implementation.
	/// </summary>
	public sealed class valdaza_treeview : ValdazaRenderChainedElement
	{
		
				/// <summary>
				/// Each of these fields first holds the value returned by ValdazaElement.Parse in
				/// the setter, then the value returned by ValdazaElement.Compile. Format,
				/// GetStringValue and GetExpression read whichever form is stored, so the field is
				/// typed object.
				/// </summary>
				private object _fontFamily;
				private object _fontSize;
				private object _fontStyle;
				private object _fontWeight;
				private object _fontUnderline;
				private object _menuTextColor;
				private object _menuTextHoverColor;
				private object _menuTextHoverBgColor;
				private object _image;
				private object _actionOn;
		/// <summary>
		/// Factory management class.
		/// </summary>
		#region public class Factory : ValdazaRenderChainedElement.Factory
		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : ValdazaRenderChainedElement.Factory
		{
			#region Properties
	        /// <summary>
	        /// There is one descriptor per attribute, but only ten of them have an object field
	        /// that is parsed and compiled. The other eight are backed by auto-properties.
	        /// </summary>
	        public readonly UbiValdazaProperty FontFamilyProperty;
	        public readonly UbiValdazaProperty FontSizeProperty;
	        public readonly UbiValdazaProperty FontStyleProperty;
	        public readonly UbiValdazaProperty FontWeightProperty;
	        public readonly UbiValdazaProperty FontUnderlineProperty;
	        public readonly UbiValdazaProperty XSpaceProperty;
	        public readonly UbiValdazaProperty YSpaceProperty;
	        public readonly UbiValdazaProperty MenuTextColorProperty;
	        public readonly UbiValdazaProperty MenuTextHoverColorProperty;
	        public readonly UbiValdazaProperty MenuTextHoverBgColorProperty;
	        public readonly UbiValdazaProperty ImageProperty;
	        public readonly UbiValdazaProperty WithCheckProperty;
	        public readonly UbiValdazaProperty SortedProperty;
	        public readonly UbiValdazaProperty LabelEditProperty;
	        public readonly UbiValdazaProperty ActionOnProperty;
	        public readonly UbiValdazaProperty ShowLinesProperty;
	        public readonly UbiValdazaProperty ShowPlusMinusProperty;
	        public readonly UbiValdazaProperty ShowRootLinesProperty;
			#endregion Properties
			/// <summary>
			/// Factory constructor.
			/// </summary>
			/// <param name="name"></param>
			/// <param name="valdazaTagName"></param>
			/// <param name="valdazaTagPrefix"></param>
			/// <param name="tp"></param>
			#region public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
			: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// Create generic VALDAZA properties.
				FontFamilyProperty = new UbiValdazaProperty(this, "fontFamily", "font-family", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				// The first name matches the C# property stem and the second is the hyphenated
				// form, such as fontSize and font-size. Both strings must be kept in step if an
				// attribute is renamed.
				FontSizeProperty = new UbiValdazaProperty(this, "fontSize", "font-size", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				FontStyleProperty = new UbiValdazaProperty(this, "fontStyle", "font-style", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				FontWeightProperty = new UbiValdazaProperty(this, "fontWeight", "font-weight", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				FontUnderlineProperty = new UbiValdazaProperty(this, "fontUnderline", "font-underline", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				// These two descriptors are created without valdazaEditExpressionMode. This
				// matches the XSpace and YSpace auto-properties, which are stored as raw strings
				// and left out of CompileExpression.
				XSpaceProperty = new UbiValdazaProperty(this, "xSpace", "xSpace", UbiString.DefaultDomain);
				YSpaceProperty = new UbiValdazaProperty(this, "ySpace", "ySpace", UbiString.DefaultDomain);
				// Here the second name does not just hyphenate the first: menuTextColor is paired
				// with textColor, and the two hover colours below are paired with hoverColor and
				// hoverBgColor.
				MenuTextColorProperty = new UbiValdazaProperty(this, "menuTextColor", "textColor", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				MenuTextHoverColorProperty = new UbiValdazaProperty(this, "menuTextHoverColor", "hoverColor", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				MenuTextHoverBgColorProperty = new UbiValdazaProperty(this, "menuTextHoverBgColor", "hoverBgColor", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				ImageProperty = new UbiValdazaProperty(this, "image", "image", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				// These descriptors use the boolean domain. Their C# properties are object-typed
				// and hidden from the property browser, and the GetX methods below convert the
				// values with UbiBoolean.Unbox.
				WithCheckProperty = new UbiValdazaProperty(this, "withCheck", "withCheck", UbiBoolean.DefaultDomain);
				SortedProperty = new UbiValdazaProperty(this, "sorted", "sorted", UbiBoolean.DefaultDomain);
				LabelEditProperty = new UbiValdazaProperty(this, "labelEdit", "labelEdit", UbiBoolean.DefaultDomain);
				ActionOnProperty = new UbiValdazaProperty(this, "actionOn", "actionOn", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.valdazaEditExpressionMode);
				ShowLinesProperty = new UbiValdazaProperty(this, "showLines", "showLines", UbiBoolean.DefaultDomain);
				ShowPlusMinusProperty = new UbiValdazaProperty(this, "showPlusMinus", "showPlusMinus", UbiBoolean.DefaultDomain);
				ShowRootLinesProperty = new UbiValdazaProperty(this, "showRootLines", "showRootLines", UbiBoolean.DefaultDomain);
			}
			#endregion public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
	
			////////////////////////////////////////////////////////////////////////
			// UbiClass overrides.
			////////////////////////////////////////////////////////////////////////
			#region Class Overrides
			public override bool IsEditEnabled { get { return (true); } }
			public override bool IsAbstract { get { return (false); } }
			/// <summary>
			/// The framework calls this to make a new element. The constructor binds the instance
			/// to the static FACTORY, so every tree view shares these property descriptors.
			/// </summary>
			public override UbiSerializableObject CreateObject(object parent)
			{
				return (new valdaza_treeview(parent));
			}
			#endregion
		}
		#endregion public class Factory : ValdazaRenderChainedElement.Factory
	
		/// <summary>
		/// Factory instance.
		/// </summary>
		public static Factory FACTORY = new Factory("valdaza_treeview", "treeview", "valdaza-render", typeof(valdaza_treeview));
	
		/// <summary>
		/// Secured valdaza_treeview element constructor.
		/// </summary>
		/// <param name="parent">Element parent object.</param>
		#region public valdaza_treeview(object parent)
		public valdaza_treeview(object parent)
		:base (FACTORY, parent)
		{
		}
		#endregion public valdaza_treeview(object parent)
		
		#region Format Category Parameters
		/// <summary>
		///  fontFamily parameter. (Get/Set) 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string FontFamily
		{
			// Format turns the stored parsed or compiled value back into text, so setting and then
			// getting an attribute round-trips through Parse and Format, not through the raw
			// string.
			get { return (Format(_fontFamily)); }
			set { _fontFamily = ValdazaElement.Parse(value); }
		}
		/// <summary>
		/// The evaluation context is needed because the stored value may be an expression. Read
		/// after CompileExpression, this evaluates the compiled form.
		/// </summary>
		public string GetFontFamily(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_fontFamily, evalCtx));
		}
		/// <summary>
		///  fontSize parameter. (Get/Set) 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string FontSize
		{
			get { return (Format(_fontSize)); }
			set { _fontSize = ValdazaElement.Parse(value); }
		}
		public string GetFontSize(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_fontSize, evalCtx));
		}
		/// <summary>
		///  fontStyle parameter. (Get/Set) 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string FontStyle
		{
			get { return (Format(_fontStyle)); }
			set { _fontStyle = ValdazaElement.Parse(value); }
		}
		public string GetFontStyle(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_fontStyle, evalCtx));
		}
		/// <summary>
		///  fontWeight parameter. (Get/Set) 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string FontWeight
		{
			get { return (Format(_fontWeight)); }
			set { _fontWeight = ValdazaElement.Parse(value); }
		}
		public string GetFontWeight(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_fontWeight, evalCtx));
		}
		/// <summary>
		///  fontUnderline parameter. (Get/Set) 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string FontUnderline
		{
			get { return (Format(_fontUnderline)); }
			set { _fontUnderline = ValdazaElement.Parse(value); }
		}
		public string GetFontUnderline(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_fontUnderline, evalCtx));
		}
		/// <summary>
		///  xSpace parameter. 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string XSpace { get; set; }
		/// <summary>
		/// The raw string is returned with no evaluation, so an expression written in xSpace is not
		/// resolved. The result is null if the attribute was never set.
		/// </summary>
		public string GetXSpace()
		{
			return XSpace;
		}
		/// <summary>
		///  ySpace parameter. 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string YSpace { get; set; }
		public string GetYSpace()
		{
			return YSpace;
		}
		/// <summary>
		///  FontColor parameter. 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string MenuTextColor
		{
			get { return (Format(_menuTextColor)); }
			set { _menuTextColor = ValdazaElement.Parse(value); }
		}
		public string GetMenuTextColor(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_menuTextColor, evalCtx));
		}
		/// <summary>
		///  MenuTextHoverColor parameter. 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string MenuTextHoverColor
		{
			get { return (Format(_menuTextHoverColor)); }
			set { _menuTextHoverColor = ValdazaElement.Parse(value); }
		}
		public string GetMenuTextHoverColor(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_menuTextHoverColor, evalCtx));
		}
		/// <summary>
		///  MenuTextHoverBgColor parameter. 
		/// </summary>
		[System.ComponentModel.Category("Format")]
		public string MenuTextHoverBgColor
		{
			get { return (Format(_menuTextHoverBgColor)); }
			set { _menuTextHoverBgColor = ValdazaElement.Parse(value); }
		}
		public string GetMenuTextHoverBgColor(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_menuTextHoverBgColor, evalCtx));
		}
		#endregion Format Category Parameters
		
		#region BaseParameter Category Parameters
		/// <summary>
		///  image parameter. (Get/Set) 
		/// </summary>
		[System.ComponentModel.Category("BaseParameter")]
		public string Image
		{
			get { return (Format(_image)); }
			set { _image = ValdazaElement.Parse(value); }
		}
		public string GetImage(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_image, evalCtx));
		}
		/// <summary>
		///  withCheck parameter. 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("BaseParameter")]
		public object WithCheck { get; set; }
		/// <summary>
		/// An unset attribute (null) counts as false. Any other value goes through
		/// UbiBoolean.Unbox, so a non-boolean value depends on what Unbox accepts.
		/// </summary>
		public bool GetWithCheck()
		{
			if (WithCheck == null)
			{
				return false;
			}
			return UbiBoolean.Unbox(WithCheck);
		}
		/// <summary>
		///  sorted parameter. 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("BaseParameter")]
		public object Sorted { get; set; }
		public bool GetSorted()
		{
			if (Sorted == null)
			{
				return false;
			}
			return UbiBoolean.Unbox(Sorted);
		}
		/// <summary>
		///  labelEdit parameter. 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("BaseParameter")]
		public object LabelEdit { get; set; }
		public bool GetLabelEdit()
		{
			if (LabelEdit == null)
			{
				return false;
			}
			return UbiBoolean.Unbox(LabelEdit);
		}
		/// <summary>
		///  actionOn parameter. (Get/Set) 
		/// </summary>
		[System.ComponentModel.Category("BaseParameter")]
		public string ActionOn
		{
			get { return (Format(_actionOn)); }
			set { _actionOn = ValdazaElement.Parse(value); }
		}
		public string GetActionOn(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return (ValdazaElement.GetStringValue(_actionOn, evalCtx));
		}
		/// <summary>
		///  showLines parameter. 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("BaseParameter")]
		public object ShowLines { get; set; }
		/// <summary>
		/// Unlike withCheck, sorted and labelEdit, this flag and the two after it default to true
		/// when unset. With no showLines attribute the method returns true, and with showLines set
		/// to false it returns false.
		/// </summary>
		public bool GetShowLines()
		{
			if (ShowLines == null)
			{
				return true;
			}
			return UbiBoolean.Unbox(ShowLines);
		}
		/// <summary>
		///  showPlusMinus parameter. 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("BaseParameter")]
		public object ShowPlusMinus { get; set; }
		public bool GetShowPlusMinus()
		{
			if (ShowPlusMinus == null)
			{
				return true;
			}
			return UbiBoolean.Unbox(ShowPlusMinus);
		}
		/// <summary>
		///  showRootLines parameter. 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("BaseParameter")]
		public object ShowRootLines { get; set; }
		public bool GetShowRootLines()
		{
			if (ShowRootLines == null)
			{
				return true;
			}
			return UbiBoolean.Unbox(ShowRootLines);
		}
		#endregion BaseParameter Category Parameters
		/// <summary>
		/// The base expressions are compiled first, then each of the ten expression fields. Each
		/// one is labelled valdaza_treeview@name for the compiler. A new expression attribute needs
		/// a line here and a matching ApplyTo in PropagateOperationToExpression. Without the line
		/// here, its field keeps only the parsed value.
		/// </summary>
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			// Compile default expressions.
			base.CompileExpression(compileContext);
			// Compile 'fontFamily' parameter.
			_fontFamily = ValdazaElement.Compile("valdaza_treeview@fontFamily", _fontFamily, compileContext);
			// Compile 'fontSize' parameter.
			_fontSize = ValdazaElement.Compile("valdaza_treeview@fontSize", _fontSize, compileContext);
			// Compile 'fontStyle' parameter.
			_fontStyle = ValdazaElement.Compile("valdaza_treeview@fontStyle", _fontStyle, compileContext);
			// Compile 'fontWeight' parameter.
			_fontWeight = ValdazaElement.Compile("valdaza_treeview@fontWeight", _fontWeight, compileContext);
			// Compile 'fontUnderline' parameter.
			_fontUnderline = ValdazaElement.Compile("valdaza_treeview@fontUnderline", _fontUnderline, compileContext);
			// Compile 'menuTextColor' parameter.
			_menuTextColor = ValdazaElement.Compile("valdaza_treeview@menuTextColor", _menuTextColor, compileContext);
			// Compile 'menuTextHoverColor' parameter.
			_menuTextHoverColor = ValdazaElement.Compile("valdaza_treeview@menuTextHoverColor", _menuTextHoverColor, compileContext);
			// Compile 'menuTextHoverBgColor' parameter.
			_menuTextHoverBgColor = ValdazaElement.Compile("valdaza_treeview@menuTextHoverBgColor", _menuTextHoverBgColor, compileContext);
			// Compile 'image' parameter.
			_image = ValdazaElement.Compile("valdaza_treeview@image", _image, compileContext);
			// Compile 'actionOn' parameter.
			_actionOn = ValdazaElement.Compile("valdaza_treeview@actionOn", _actionOn, compileContext);
		}
		
		////////////////////////////////////////////////////////////////////////
		// UbiExpression Override
		////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Apply method.
		/// </summary>
		/// <param name="operation"></param>
		/// <param name="parameter"></param>
		/// <returns></returns>
		#region public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			// The leading true lets every operand begin with &&. Evaluation short-circuits: if the
			// base call or any ApplyTo returns false, the remaining fields are skipped and false
			// is returned. The order of fields therefore decides which ones are visited. The
			// auto-properties are not included.
			return (true
			&& base.PropagateOperationToExpression(operation, parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_fontFamily), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_fontSize), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_fontStyle), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_fontWeight), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_fontUnderline), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_menuTextColor), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_menuTextHoverColor), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_menuTextHoverBgColor), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_image), parameter)
			&& operation.ApplyTo(ValdazaElement.GetExpression(_actionOn), parameter));
		}
		#endregion public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		
				/// <summary>
				/// A resource set on the element takes precedence over the data source. If both are
				/// null the method returns null. The node argument is passed to MenuTreeBuilder but
				/// is unused when the resource is already a Tree.
				/// </summary>
				public Tree GetTree(RenderingContext ctx, Node node)
		{
			Tree tree = null;
			// The data source is fetched on every call, even when a resource is found and the
			// source goes unused.
			object source = GetDataSource(ctx);
			object resource = GetResource(ctx);
			if (resource == null)
			{
				resource = source;
			}
			if (resource == null)
			{
				return null;
			}
			if (resource is ValdazaMenu)
			{
				((ValdazaMenu)resource).Compile(ctx.CompileContext, false);
				// The menu is compiled against the rendering context's compile context before the
				// tree is built from it. Removing the Compile call would hand InitTree a menu that
				// this method has not compiled.
				tree = MenuTreeBuilder.InitTree(ctx, (ValdazaMenu)resource, node);
			}
			else if (resource is UbiDatasource)
			{
				// A data source takes the other InitTree overload, with no compile step in this
				// method.
				tree = MenuTreeBuilder.InitTree(ctx, (UbiDatasource)resource, node);
			}
			else if (resource is Tree)
			{
				// A ready Tree is returned as it is, without a copy, so changes made to the result
				// also affect the resource.
				tree = (Tree)resource;
			}
			// A resource of any other type leaves tree null, so callers get null both for a
			// missing resource and for an unsupported one.
			return tree;
		}
		public override string SubResourceType
		{
			get
			{
				// The tree view reports the menu resource type as its sub-resource type, which
				// matches GetTree accepting a ValdazaMenu as its resource.
				return ValdazaResourceStrings.MENU_RESOURCE;
			}
		}
	}
}

/*
 * Builds a menu render tag whose attributes are declared on a nested factory and kept on each
 * element as parsed values, which may be plain text or expressions. Template text goes in through
 * the string property setters, which call Parse. Render code reads the values through the Get
 * methods, which resolve them against an evaluation context and supply a default for several
 * attributes when nothing was set. CompileExpression replaces each stored value with its compiled
 * form, and PropagateOperationToExpression visits the same values in the same order. GetMenuTree
 * picks the menu from the resource, or else from the data source, and turns it into a Tree
 * according to its runtime type.
 */
using System.ComponentModel;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools.Collection;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Tags.Menu;
using Valdaza.Kernel.Tags.Menu.Helpers;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Core;
using Valdera.Desktop.Design;
using System;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Summary description for valdaza_menuextV2 render tag
    /// </summary>
    public sealed class valdaza_menuextV2 : ValdazaRenderChainedElement
    {
        #region attributes

        /// <summary>
        /// Factory for the extended menu tag, registered as "menuextV2" under the "valdaza-render"
        /// prefix. Each property pairs an internal name with the attribute name used in the
        /// template, and most are dynamic so they can hold expressions evaluated at render time.
        /// </summary>
        [GlobalizedObjectAttribute("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderChainedElement.Factory
        {
            //		Attributes definition

	        public readonly UbiValdazaProperty MenuTypeProperty;
	        public readonly UbiValdazaProperty ModeProperty;
	        public readonly UbiValdazaProperty XSpaceProperty;
	        public readonly UbiValdazaProperty YSpaceProperty;
	        public readonly UbiValdazaProperty MenuIndentProperty;
	        public readonly UbiValdazaProperty IsMultiOpenProperty;
	        public readonly UbiValdazaProperty ImageSubKeyProperty;
	        public readonly UbiValdazaProperty ImageKeyProperty;
	        public readonly UbiValdazaProperty SubPageProperty;
	        public readonly UbiValdazaProperty MaxChildByLevelProperty;
	        public readonly UbiValdazaProperty MaxLengthProperty;
	        public readonly UbiValdazaProperty SizeProperty;
	        public readonly UbiValdazaProperty MaxNodeByDepthProperty;
	        public readonly UbiValdazaProperty NowrapProperty;

            public Factory(String name, String valdazaTagName, String valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
		        //	Attributes registering

		        MenuTypeProperty = new UbiValdazaProperty(this, "menuType", "type", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        ModeProperty = new UbiValdazaProperty(this, "mode", "mode", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        // XSpace and YSpace are registered without the dynamic expression mode, which
		        // matches their plain auto-properties below: they have no parsed backing field and
		        // are never compiled.
		        XSpaceProperty = new UbiValdazaProperty(this, "xSpace", "xSpace", UbiString.DefaultDomain);
		        YSpaceProperty = new UbiValdazaProperty(this, "ySpace", "ySpace", UbiString.DefaultDomain);
		        // Several template attribute names differ from the internal names, for example
		        // "menu-indent", "type", "multiOpen", "subpage" and "length", so templates must
		        // use the second string, not the property name.
		        MenuIndentProperty = new UbiValdazaProperty(this, "menuIndent", "menu-indent", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        IsMultiOpenProperty = new UbiValdazaProperty(this, "isMultiOpen", "multiOpen", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        ImageSubKeyProperty = new UbiValdazaProperty(this, "imageSubKey", "image-sub-key", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        ImageKeyProperty = new UbiValdazaProperty(this, "imageKey", "image-key", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        SubPageProperty = new UbiValdazaProperty(this, "subPage", "subpage", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        MaxChildByLevelProperty = new UbiValdazaProperty(this, "maxChildByLevel", "maxChildByLevel", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        MaxLengthProperty = new UbiValdazaProperty(this, "maxLength", "length", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        SizeProperty = new UbiValdazaProperty(this, "size", "size", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        MaxNodeByDepthProperty = new UbiValdazaProperty(this, "maxNodeByDepth", "maxNodeByDepth", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        NowrapProperty = new UbiValdazaProperty(this, "nowrap", "nowrap", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
	        }

            /// <summary>
            /// Builds a new element under the given parent; this is how the framework creates tag
            /// instances from the factory.
            /// </summary>
            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_menuextV2(parent);
            }

            public override bool IsEditEnabled
            {
                get
                {
                    return true;
                }
            }

            public override bool IsAbstract
            {
                get
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// One static factory is shared by every instance, and the constructor hands it to the base
        /// class.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_menuextV2", "menuextV2", "valdaza-render", typeof(valdaza_menuextV2));
        /// <summary>
        /// Each backing field holds what Parse returned for the template text, and after
        /// CompileExpression it holds what Compile returned; null means the attribute was never
        /// set, and several getters turn that into a default.
        /// </summary>
        private object _menuType = null;
        private object _mode = null;
        private object _menuIndent = null;
        private object _isMultiOpen = null;
        private object _imageSubKey = null;
        private object _imageKey = null;
        private object _subPage = null;
        private object _maxChildByLevel = null;
        private object _maxLength = null;
        private object _size = null;
        private object _maxNodeByDepth = null;
        private object _nowrap = null;

        //	Attributes get/set

        [Category("BaseParameter")]
        public string MenuType
        {
		    // The string property is the design-time form of the value: set passes text through
		    // Parse and get passes the stored value through Format. Render code calls GetMenuType
		    // instead.
		    get { return Format(_menuType); }
		    set { _menuType = Parse(value); }
	    }

        /// <summary>
        /// No default is applied here, so an unset attribute reaches GetStringValue as null.
        /// </summary>
        public string GetMenuType(ProgEvalContext evalCtx)
        {
	        return GetStringValue(_menuType, evalCtx);
        }

        [Category("BaseParameter")]
        public string Mode
        {
		    get { return Format(_mode); }
		    set { _mode = Parse(value); }
	    }

        public string GetMode(ProgEvalContext evalCtx)
        {
	        return GetStringValue(_mode, evalCtx);
        }

        /// <summary>
        /// XSpace is stored as raw text, with no parsing or expression support, and GetXSpace
        /// returns it unchanged.
        /// </summary>
        [Category("Format")]
        public string XSpace { get; set; }

        public string GetXSpace()
        {
	        return XSpace;
        }

        [Category("Format")]
        public string YSpace { get; set; }

        public string GetYSpace()
        {
	        return YSpace;
        }

        [Category("BaseParameter")]
        public string MenuIndent
        {
		    get { return Format(_menuIndent); }
		    set { _menuIndent = Parse(value); }
	    }

        public string GetMenuIndent(ProgEvalContext evalCtx)
        {
	        return GetStringValue(_menuIndent, evalCtx);
        }

        /// <summary>
        /// The boolean type converter only shapes how the value is edited; the value itself is
        /// stored and parsed like the other string attributes.
        /// </summary>
        [Category("BaseParameter")]
        [TypeConverterAttribute(typeof(UbiBooleanConverter))]
        public string IsMultiOpen
        {
		    get { return Format(_isMultiOpen); }
		    set { _isMultiOpen = Parse(value); }
	    }

        /// <summary>
        /// Returns false when the attribute is unset; otherwise it evaluates the value as a
        /// boolean, so an expression can change the answer on each render.
        /// </summary>
        public bool GetIsMultiOpen(ProgEvalContext evalCtx)
        {
	        if (_isMultiOpen == null)
            {
                return false;
            }
            return GetBooleanValue(_isMultiOpen, evalCtx);
        }

        [Category("BaseParameter")]
        public string ImageSubKey
        {
		    get { return Format(_imageSubKey); }
		    set { _imageSubKey = Parse(value); }
	    }

        public string GetImageSubKey(ProgEvalContext evalCtx)
        {
	        return GetStringValue(_imageSubKey, evalCtx);
        }

        [Category("BaseParameter")]
        public string ImageKey
        {
		    get { return Format(_imageKey); }
		    set { _imageKey = Parse(value); }
	    }

        public string GetImageKey(ProgEvalContext evalCtx)
        {
	        return GetStringValue(_imageKey, evalCtx);
        }

        [Category("BaseParameter")]
        public string SubPage
        {
		    get { return Format(_subPage); }
		    set { _subPage = Parse(value); }
	    }

        public string GetSubPage(ProgEvalContext evalCtx)
        {
	        return GetStringValue(_subPage, evalCtx);
        }

        [Category("BaseParameter")]
        public string MaxChildByLevel
        {
		    get { return Format(_maxChildByLevel); }
		    set { _maxChildByLevel = Parse(value); }
	    }

        /// <summary>
        /// When the attribute is unset this returns the string "-1". GetMaxNodeByDepth returns the
        /// integer -1 in the same case, so callers of this method must handle the value as text.
        /// </summary>
        public string GetMaxChildByLevel(ProgEvalContext evalCtx)
        {
	        if (_maxChildByLevel == null)
            {
                return "-1";
            }
            return GetStringValue(_maxChildByLevel, evalCtx);
        }

        [Category("BaseParameter")]
        public string MaxLength
        {
		    get { return Format(_maxLength); }
		    set { _maxLength = Parse(value); }
	    }

        /// <summary>
        /// Returns 0 when unset; otherwise the value is evaluated as an integer against evalCtx.
        /// </summary>
        public int GetMaxLength(ProgEvalContext evalCtx)
        {
	        if (_maxLength == null)
            {
                return 0;
            }
            return GetIntValue(_maxLength, evalCtx);
        }

        [Category("BaseParameter")]
        public string Size
        {
		    get { return Format(_size); }
		    set { _size = Parse(value); }
	    }

        public string GetSize(ProgEvalContext evalCtx)
        {
	        return GetStringValue(_size, evalCtx);
        }

        [Category("BaseParameter")]
        public string MaxNodeByDepth
        {
		    get { return Format(_maxNodeByDepth); }
		    set { _maxNodeByDepth = Parse(value); }
	    }

        /// <summary>
        /// Returns -1 when unset; otherwise the value is evaluated as an integer.
        /// </summary>
        public int GetMaxNodeByDepth(ProgEvalContext evalCtx)
        {
	        if (_maxNodeByDepth == null)
            {
                return -1;
            }
            return GetIntValue(_maxNodeByDepth, evalCtx);
        }

        [Category("BaseParameter")]
        [TypeConverterAttribute(typeof(UbiBooleanConverter))]
        public string Nowrap
        {
		    get { return Format(_nowrap); }
		    set { _nowrap = Parse(value); }
	    }

        /// <summary>
        /// Unlike IsMultiOpen, this boolean defaults to true when the attribute is unset, so an
        /// absent attribute counts as nowrap on.
        /// </summary>
        public bool GetNowrap(ProgEvalContext evalCtx)
        {
	        if (_nowrap == null)
            {
                return true;
            }
            return GetBooleanValue(_nowrap, evalCtx);
        }

        #endregion

        /// <summary>
        /// Binds the instance to the shared FACTORY, so its attributes are the ones registered
        /// there.
        /// </summary>
        public valdaza_menuextV2(Object parent) : base(FACTORY, parent) { }

        #region ValdazaElement methods

        /// <summary>
        /// The base class compiles first, then each of the twelve parsed fields is replaced by its
        /// compiled form, keyed by "valdaza_menuextV2@" plus the internal name. XSpace and YSpace
        /// are left out because they are not expressions.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression( compileContext );
	        _menuType = Compile("valdaza_menuextV2@menuType", _menuType, compileContext);
	        _mode = Compile("valdaza_menuextV2@mode", _mode, compileContext);
	        _menuIndent = Compile("valdaza_menuextV2@menuIndent", _menuIndent, compileContext);
	        _isMultiOpen = Compile("valdaza_menuextV2@isMultiOpen", _isMultiOpen, compileContext);
	        _imageSubKey = Compile("valdaza_menuextV2@imageSubKey", _imageSubKey, compileContext);
	        _imageKey = Compile("valdaza_menuextV2@imageKey", _imageKey, compileContext);
	        _subPage = Compile("valdaza_menuextV2@subPage", _subPage, compileContext);
	        _maxChildByLevel = Compile("valdaza_menuextV2@maxChildByLevel", _maxChildByLevel, compileContext);
	        _maxLength = Compile("valdaza_menuextV2@maxLength", _maxLength, compileContext);
	        _size = Compile("valdaza_menuextV2@size", _size, compileContext);
	        _maxNodeByDepth = Compile("valdaza_menuextV2@maxNodeByDepth", _maxNodeByDepth, compileContext);
	        _nowrap = Compile("valdaza_menuextV2@nowrap", _nowrap, compileContext);
        }

        /// <summary>
        /// The base class is visited first, then each field's expression in the same order as
        /// CompileExpression. Because of &amp;&amp;, the first false result stops the remaining
        /// fields from being visited and makes the whole call return false. The leading "true
        /// &amp;&amp;" does not change the result.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
	        return true && base.PropagateOperationToExpression(operation, parameter)
		        && operation.ApplyTo(GetExpression(_menuType), parameter)
		        && operation.ApplyTo(GetExpression(_mode), parameter)
		        && operation.ApplyTo(GetExpression(_menuIndent), parameter)
		        && operation.ApplyTo(GetExpression(_isMultiOpen), parameter)
		        && operation.ApplyTo(GetExpression(_imageSubKey), parameter)
		        && operation.ApplyTo(GetExpression(_imageKey), parameter)
		        && operation.ApplyTo(GetExpression(_subPage), parameter)
		        && operation.ApplyTo(GetExpression(_maxChildByLevel), parameter)
		        && operation.ApplyTo(GetExpression(_maxLength), parameter)
		        && operation.ApplyTo(GetExpression(_size), parameter)
		        && operation.ApplyTo(GetExpression(_maxNodeByDepth), parameter)
		        && operation.ApplyTo(GetExpression(_nowrap), parameter)
		        ;
        }

        /// <summary>
        /// GetDataSource is always called, but its result is used only when GetResource returns
        /// null. If both are null the method returns null.
        /// </summary>
        public Tree GetMenuTree(RenderingContext ctx, Node node)
        {
	        Tree res = null;
	        object o=GetDataSource(ctx);
	        object menu=GetResource(ctx);
	        if (menu==null)
	        {
		        menu=o;
	        }
	        if (menu==null)
	        {
		        return null;
	        }
	        // A ValdazaMenu is compiled with the rendering context's compile context before
	        // MenuTreeBuilder builds the tree from it. A UbiDatasource goes straight to
	        // MenuTreeBuilder, a Tree is returned unchanged, and any other type leaves res null.
	        if (menu is ValdazaMenu)
	        {
		        ((ValdazaMenu)menu).Compile(ctx.CompileContext,false);
		        res=MenuTreeBuilder.InitTree(ctx,(ValdazaMenu)menu,node);
	        }
	        else
	        {
		        if (menu is UbiDatasource)
		        {
			        res=MenuTreeBuilder.InitTree(ctx,(UbiDatasource)menu,node);
		        }
		        else
		        {
			        if (menu is Tree)
			        {
				        res=(Tree) menu;
			        }
		        }
	        }
	        return res;
        }

        /// <summary>
        /// Reports the menu resource type for this tag's sub-resource.
        /// </summary>
        public override String SubResourceType
        {
	        get { return ValdazaResourceStrings.MENU_RESOURCE; }
        }

        #endregion

        #region Backward compatibility

        /// <summary>
        /// These older names only forward to GetIsMultiOpen and GetMode, so they return the same
        /// results and defaults.
        /// </summary>
        public Boolean GetMultiOpen(ProgEvalContext ctx)
        {
	        return GetIsMultiOpen(ctx);
        }

        public String GetMenuMode(ProgEvalContext ctx)
        {
	        return GetMode(ctx);
        }

        /// <summary>
        /// Returns "section" whatever evalCtx holds.
        /// </summary>
        public override String GetDefaultAjaxTarget(ProgEvalContext evalCtx)
        {
	        return "section";
        }

        #endregion
    }
}

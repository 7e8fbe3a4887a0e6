/*
 * Builds a paging navigator render tag. Three numeric attributes are parsed, compiled and
 * evaluated as expressions, each with its own default, while SelfRender, NoState and SortCriterias
 * stay plain values that are never compiled. During CompileI the navigator looks up its
 * sub-element, and if that is a list tag it stores itself on the list's Navigator property, which
 * links the two elements for later rendering.
 */
using System;
using System.ComponentModel;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.CoreEnums;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Core;
using Valdera.Desktop.Design;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Summary description for valdaza_navigator render tag
    /// </summary>
    public sealed class valdaza_navigator : ValdazaRenderChainedElement
    {
        #region attributes

        [GlobalizedObjectAttribute("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderChainedElement.Factory
        {
            //		Attributes definition

	        public readonly UbiValdazaProperty NbItemsByPageProperty;
	        public readonly UbiValdazaProperty SelfRenderProperty;
	        public readonly UbiValdazaProperty NoStateProperty;
	        public readonly UbiValdazaProperty MaxPageProperty;
	        public readonly UbiValdazaProperty MaxPageSelectorProperty;
	        public readonly UbiValdazaProperty SortCriteriasProperty;

            public Factory(String name, String valdazaTagName, String valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
		        //	Attributes registering

		        NbItemsByPageProperty = new UbiValdazaProperty(this, "nbItemsByPage", "nbItemsByPage", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        // SelfRender uses the boolean domain and has no expression mode, which matches its
		        // object-typed auto-property and the Unbox call in GetSelfRender.
		        SelfRenderProperty = new UbiValdazaProperty(this, "selfRender", "selfRender", UbiBoolean.DefaultDomain);
		        NoStateProperty = new UbiValdazaProperty(this, "noState", "noState", UbiString.DefaultDomain);
		        MaxPageProperty = new UbiValdazaProperty(this, "maxPage", "maxPage", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        MaxPageSelectorProperty = new UbiValdazaProperty(this, "maxPageSelector", "maxPageSelector", UbiString.DefaultDomain, ValdazaExpressionModeEnum.SGXDYNAMIC);
		        // NoState and SortCriterias have no dynamic mode, so they hold literal text and
		        // are left out of CompileExpression and PropagateOperationToExpression.
		        SortCriteriasProperty = new UbiValdazaProperty(this, "sortCriterias", "sortCriterias", UbiString.DefaultDomain);
	        }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_navigator(parent);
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

        public static Factory FACTORY = new Factory("valdaza_navigator", "navigator", "valdaza-render", typeof(valdaza_navigator));
        /// <summary>
        /// Only these three attributes keep parsed backing fields; null means unset and makes their
        /// getters return a default.
        /// </summary>
        private object _nbItemsByPage = null;
        private object _maxPage = null;
        private object _maxPageSelector = null;

        //	Attributes get/set

        [Category("BaseParameter")]
        public string NbItemsByPage
        {
		    get { return Format(_nbItemsByPage); }
		    set { _nbItemsByPage = Parse(value); }
	    }

        /// <summary>
        /// Returns -1 when unset; otherwise the value is evaluated as an integer against evalCtx.
        /// </summary>
        public int GetNbItemsByPage(ProgEvalContext evalCtx)
        {
	        if (_nbItemsByPage == null)
            {
                return -1;
            }
            return GetIntValue(_nbItemsByPage, evalCtx);
        }

        [Category("BaseParameter")]
        [TypeConverterAttribute(typeof(UbiBooleanConverter))]
        public object SelfRender { get; set; }

        /// <summary>
        /// An unset SelfRender reads as false; otherwise the stored object is converted with
        /// UbiBoolean.Unbox.
        /// </summary>
        public bool GetSelfRender()
        {
	        return (SelfRender == null)?false:UbiBoolean.Unbox(SelfRender);
        }

        [Category("BaseParameter")]
        public string NoState { get; set; }

        public string GetNoState()
        {
	        return NoState;
        }

        [Category("BaseParameter")]
        public string MaxPage
        {
		    get { return Format(_maxPage); }
		    set { _maxPage = Parse(value); }
	    }

        /// <summary>
        /// Returns -1 when unset, the same default as GetNbItemsByPage.
        /// </summary>
        public int GetMaxPage(ProgEvalContext evalCtx)
        {
	        if (_maxPage == null)
            {
                return -1;
            }
            return GetIntValue(_maxPage, evalCtx);
        }

        [Category("BaseParameter")]
        public string MaxPageSelector
        {
		    get { return Format(_maxPageSelector); }
		    set { _maxPageSelector = Parse(value); }
	    }

        /// <summary>
        /// Unlike the other two numeric attributes, this one defaults to 5 when unset rather than
        /// -1.
        /// </summary>
        public int GetMaxPageSelector(ProgEvalContext evalCtx)
        {
	        if (_maxPageSelector == null)
            {
                return 5;
            }
            return GetIntValue(_maxPageSelector, evalCtx);
        }

        public string SortCriterias { get; set; }

        /// <summary>
        /// SortCriterias is plain text and is never parsed or compiled, so the value comes back
        /// exactly as it was set, null included.
        /// </summary>
        public string GetSortCriterias(ProgEvalContext evalCtx)
        {
	        if (SortCriterias == null)
            {
                return null;
            }
            return SortCriterias;
        }

        #endregion

        public valdaza_navigator(Object parent) : base(FACTORY, parent) { }

        #region ValdazaElement methods

        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression( compileContext );
	        // The base class compiles first; the three fields are then compiled independently,
	        // each keyed by "valdaza_navigator@" plus its name.
	        _maxPage = Compile("valdaza_navigator@maxPage", _maxPage, compileContext);
	        _nbItemsByPage = Compile("valdaza_navigator@nbItemsByPage", _nbItemsByPage, compileContext);
	        _maxPageSelector = Compile("valdaza_navigator@maxPageSelector", _maxPageSelector, compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
	        // The base class is visited first, then the three fields in the same order as
	        // CompileExpression; the first false result stops the chain and makes the call return
	        // false.
	        return true && base.PropagateOperationToExpression(operation, parameter)
		        && operation.ApplyTo(GetExpression(_maxPage), parameter)
		        && operation.ApplyTo(GetExpression(_nbItemsByPage), parameter)
		        && operation.ApplyTo(GetExpression(_maxPageSelector), parameter)
		        ;
        }

        /// <summary>
        /// After the base compile, the sub-element is looked up. Only a valdaza_listBase has its
        /// Navigator set to this element; a null result or any other element type leaves nothing
        /// linked, and the is check keeps the cast from failing.
        /// </summary>
        public override void CompileI(ProgCompileContext compileContext, Boolean ignoreChild)
        {
            base.CompileI( compileContext, ignoreChild );
	        ValdazaElement subElem=GetSubElement(compileContext, null, false);
	        ValdazaRenderChainedElement listBase=(subElem is valdaza_listBase)?(ValdazaRenderChainedElement) subElem:null;
	        if (listBase!=null)
	        {
		        ((valdaza_listBase)listBase).Navigator=this;
	        }
        }

        /// <summary>
        /// Reports the page resource type for this tag's sub-resource.
        /// </summary>
        public override String SubResourceType
        {
	        get { return ValdazaResourceStrings.PAGE_RESOURCE; }
        }

        #endregion
    }
}

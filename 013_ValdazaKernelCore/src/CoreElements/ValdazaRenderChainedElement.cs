/*
 * Holds an abstract render container that points at three other items: a resource, a data source
 * and a sub element. Each is kept as a parsed value that may be an element, a name or an
 * expression. CompileI compiles these values first, then pushes the data-source domain as the
 * "this" type while it compiles children and the referenced resource and data source, and pops it
 * afterwards. At run time the GetResource, GetDataSource and GetSubElement families turn names
 * into resources through the compile context. They can swap a resource for the session's current
 * variant and compile what they find. Name search, cloning, XML output and operation propagation
 * also reach into the referenced resource and its chain of NextNode siblings.
 */
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Operation;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tools.Error;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace Valdaza.Kernel.Core.CoreElements
{
	/// <summary>
	/// Abstract Element of Chart
	/// a Chart Element is a RenderElement with a child capacity 
	/// </summary>
	public abstract class ValdazaRenderChainedElement : ValdazaRenderContainerElement
	{
		#region General

		/// <summary>
		/// Set only by SetDataSource. While true, GetDataSource returns a string value as it is
		/// instead of looking up a resource by that name. The DataSource setter never resets it.
		/// </summary>
		private bool _isInlineDatasource;
		/// <summary>
		/// Parsed expression naming the data-source domain. GetDataSourceType reads its
		/// TypeConstant, and null means no "this" type is pushed.
		/// </summary>
		private UbiExpression _dataSourceType;

		// a complex type, not serialisable by the xsl
		public object ResourceObj { get; private set; }

		// Returns a pointer to either a Query or a List
		// both inherits from ValdazaDataSourceResource
		public object DataSourceObject { get; private set; }

		/// <summary>
		/// Resolved by the static GetSubElement, which accepts forms such as "page.element",
		/// "page[element]sub", "page~element" or a bare element name.
		/// </summary>
		public object SubElementObject { get; set; }

		/// <summary>
		/// Shared factory instance registered under the class name, with an empty tag name and tag
		/// prefix.
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaRenderChainedElement", "", "", typeof(Valdaza.Kernel.Core.CoreElements.ValdazaRenderChainedElement));
		/// <summary>
		/// Factory for the given Element
		/// </summary>
		[Sage.Shared.Core.GlobalizedObject("Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase")]
		public new class Factory : ValdazaRenderContainerElement.Factory
		{
			/// <summary>
			/// Property descriptors for the serialised attributes. The first three use REQUIRED
			/// expression mode, DataSourceType uses EXECUTABLE, and NumberColunm is a plain Int32
			/// domain.
			/// </summary>
			public readonly UbiValdazaProperty ResourceProperty;
			public readonly UbiValdazaProperty DataSourceProperty;
			public readonly UbiValdazaProperty SubElementProperty;
			public readonly UbiValdazaProperty DataSourceTypeProperty;
			public readonly UbiValdazaProperty NumberColunmProperty;

			public Factory(String name, String valdazaTagName, String valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				this.ResourceProperty = new UbiValdazaProperty(this, "resource", "resource", UbiString.DefaultDomain, ValdazaExpressionModeEnum.REQUIRED);
				this.DataSourceProperty = new UbiValdazaProperty(this, "dataSource", "datasource", UbiString.DefaultDomain, ValdazaExpressionModeEnum.REQUIRED);
                this.SubElementProperty = new UbiValdazaProperty(this, "subElement", "targetElement", UbiString.DefaultDomain, ValdazaExpressionModeEnum.REQUIRED);
                this.DataSourceTypeProperty = new UbiValdazaProperty(this, "dataSourceType", "datasourcetype", UbiString.DefaultDomain, ValdazaExpressionModeEnum.EXECUTABLE);
				this.NumberColunmProperty = new UbiValdazaProperty(this, "numberColunm", "numberColunm", UbiInteger.Int32Domain);
			}

			public override bool IsAbstract
			{
				get
				{
					return true;
				}
			}

			public override bool IsEditEnabled
			{
				get
				{
					return false;
				}
			}

			/// <summary>
			/// Always throws, in line with IsAbstract: this abstract class cannot be built through
			/// its own factory.
			/// </summary>
			public override UbiSerializableObject CreateObject(Object parent)
			{
				throw new UbiException(" class");
			}
		}
		#endregion

		#region Compile

		/// <summary>
		/// The order of steps matters. The domain expression is compiled first because
		/// GetDataSourceType reads its TypeConstant. Resource, data source and sub element are then
		/// compiled in the outer scope, before the push. Only the later expressions, the children
		/// and the referenced resources see the domain as "this".
		/// </summary>
		public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
		{
			_dataSourceType = (UbiExpression)ValdazaElement.Compile("ValdazaRenderElement@dataSourceType", _dataSourceType, compileContext);

			// Throws "bad domain" when a data source type is set but its expression yields no type
			// constant.
			Object dataSourceType = GetDataSourceType(compileContext);
			CompileExpression(compileContext);
			if (dataSourceType != null)
			{
				compileContext.PushThisType(dataSourceType);
			}
			// The finally block pops only if a type was pushed, so the "this" stack stays balanced
			// even when a child fails to compile.
			try
			{
				CompileExpressionAfterThis(compileContext);
				// children
				if (!ignoreChild)
				{
					CompileChild(compileContext, false);
				}

				// Both lookups pass isoleBest false, so a null eval context is never used for a
				// variant lookup. A named resource is compiled once inside the lookup (first node
				// only), then again here over its whole NextNode chain.
				CompileSubResource(compileContext, this.GetResource(compileContext, null, false, null), null, false);
				CompileSubResource(compileContext, this.GetDataSource(compileContext, null, false, null), null, false);
			}
			finally
			{
				if (dataSourceType != null)
				{
					compileContext.PopThisType();
				}
			}
		}


		/// <summary>
		/// Compiles a referenced resource, optionally under a pushed "this" type; anything that is
		/// not an ValdazaElement, including a string name or null, is ignored.
		/// </summary>
		public static void CompileSubResource(ProgCompileContext compileContext, Object obj, Object dataSourceType, bool ignoreNexted)
		{
			// Strings, unresolved expressions and null are skipped silently, so a name that is not
			// resolved to an element compiles nothing.
			if (obj == null || !(obj is ValdazaElement))
			{
				return;
			}
			if (dataSourceType != null)
			{
				compileContext.PushThisType(dataSourceType);
			}
			try
			{
				if (obj is ValdazaResource)
				{
					// resource is not always the element whe are going to use, it might be customize : cf isole
					ValdazaResource resource = (ValdazaResource)obj;
					// With ignoreNexted the loop compiles only the first node. Otherwise it
					// follows NextNode to the end of the chain, compiling every linked resource.
					while (resource != null)
					{
						resource.Compile(compileContext, false);
						if (ignoreNexted)
						{
							resource = null;
						}
						else
						{
							resource = (ValdazaResource)resource.NextNode;
						}
					}
				}
				else if (obj is ValdazaElement)
				{
					((ValdazaElement)obj).Compile(compileContext, false);
				}
			}
			finally
			{
				if (dataSourceType != null)
				{
					compileContext.PopThisType();
				}
			}
		}

		/// <summary>
		/// Stores an already built element as the resource. Clone uses this to attach its copied
		/// resource.
		/// </summary>
		public void SetResource(ValdazaElement resource)
		{
			this.ResourceObj = resource;
		}

		/// <summary>
		/// Marks the data source as inline, so a string set here is treated as a value, not as a
		/// resource name.
		/// </summary>
		public void SetDataSource(Object dataSource)
		{
			this.DataSourceObject = dataSource;
			this._isInlineDatasource = true;
		}


		/// <summary>
		/// Uses this element's own domain (GetDataSourceType) as the "this" type when compiling a
		/// resource found by name.
		/// </summary>
		public ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, bool isoleBest)
		{
			return GetResource(cCtx, pEvalCtx, ResourceObj, SubResourceType, isoleBest, GetDataSourceType(cCtx));
		}

		public ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, bool isoleBest, Object dataSourceType)
		{
			return GetResource(cCtx, pEvalCtx, ResourceObj, SubResourceType, isoleBest, dataSourceType);

		}

		/// <summary>
		/// The ignoreCompile flag lets callers such as PropagateOperation resolve the resource
		/// without compiling it.
		/// </summary>
		public ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, bool isoleBest, Object dataSourceType, bool ignoreCompile)
		{
			return GetResource(cCtx, pEvalCtx, ResourceObj, SubResourceType, isoleBest, dataSourceType,ignoreCompile);
		}


		public static ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, Object resourceAtb, String subType, bool isoleBest, Object dataSourceType)
		{
			return GetResource(cCtx, pEvalCtx, resourceAtb, subType, isoleBest, dataSourceType, false);
		}

		/// <summary>
		/// An element value is returned unchanged. Otherwise the value is read as a name and looked
		/// up under subType, which is SubResourceType and null unless overridden. Any failure,
		/// including one while compiling, is wrapped with the message "error while resolving a
		/// datasource".
		/// </summary>
		public static ValdazaElement GetResource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, Object resourceAtb, String subType, bool isoleBest, Object dataSourceType, bool ignoreCompile)
		{
			if (resourceAtb is ValdazaElement)
			{
				return (ValdazaElement)resourceAtb;
			}
			try
			{
				String val = ValdazaElement.GetStringValue(resourceAtb, pEvalCtx);
				// A null or empty name means no resource, and null is returned without a lookup.
				if (string.IsNullOrEmpty(val))
				{
					return null;
				}
				ValdazaResource res = cCtx.GetResource(subType, val);
				ValdazaResource resToUse = res;
				// The variant swap reads pEvalCtx.Session, so an eval context is required whenever
				// isoleBest is true.
				if (isoleBest)
				{
					resToUse = (ValdazaResource)ValdazaSession.GetCurrentVariant(pEvalCtx.Session, res);
				}
				if (resToUse != null && !ignoreCompile)
				{
					// Compiles only the first node of the found resource, under the given "this"
					// type.
					CompileSubResource(cCtx, resToUse, dataSourceType, true);
				}
				return resToUse;
			}
			catch (Exception e)
			{
				throw new UbiException(e, "error while resolving a datasource");
			}
		}
		/// <summary>
		/// The rendering-context and session wrappers always ask for the session's current variant.
		/// </summary>
		public ValdazaElement GetResource(Render.RenderingContext ctx)
		{
			return GetResource(ctx.CompileContext, ctx.EvalContext, true);
		}

		public ValdazaElement GetResource(ValdazaSession session)
		{
			return GetResource(session.CompileContext, session.EvalContext, true);
		}


		/// <summary>
		/// An expression is evaluated first, and errors raised by that evaluation are wrapped. A
		/// non-inline string is then treated as a name: it is looked up as a data-source resource,
		/// then as a publication. Any other value, such as an object produced by the expression or
		/// an inline string, is returned as it is.
		/// </summary>
		public Object GetDataSource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, bool isoleBest, Object dataSourceType)
		{
			Object dSourceAtb = this.DataSourceObject;
			if (dSourceAtb is UbiExpression)
			{
				try
				{
					dSourceAtb = ValdazaElement.GetValue(DataSourceObject, pEvalCtx);
				}
				catch (Exception e)
				{
					throw new UbiException(e, "error while resolving a datasource");
				}
			}
			if (dSourceAtb is String && !this._isInlineDatasource)
			{
				// An empty name yields null rather than a failed lookup.
				if (dSourceAtb == null || dSourceAtb.Equals(""))
				{
					return null;
				}
				ValdazaResource res = cCtx.GetResource(ValdazaResourceStrings.DATASOURCE_RESOURCE, (string)dSourceAtb);
				if (res == null)
				{
					res = cCtx.GetResource(ValdazaResourceStrings.PUBLICATIONS_RESOURCE, (string)dSourceAtb);
				}
				ValdazaResource resToUse = res;
				// Example: a non-inline "Orders" looks up the data-source resource "Orders", or
				// else the publication "Orders". With isoleBest it is replaced by the session's
				// current variant, and its first node is compiled under dataSourceType.
				if (isoleBest)
				{
					resToUse = (ValdazaResource)ValdazaSession.GetCurrentVariant(pEvalCtx.Session, res);
				}
				if (resToUse != null)
				{
					CompileSubResource(cCtx, resToUse, dataSourceType, true);
				}
				return resToUse;
			}
			return dSourceAtb;
		}

		/// <summary>
		/// Writes a value back through the data-source expression. Nothing happens when the data
		/// source is not an expression or the expression cannot be assigned. The SbfContext built
		/// from the eval context is disposed after the write.
		/// </summary>
		public void AssignDataSource(ProgCompileContext cCtx, ProgEvalContext pEvalCtx, Object val)
		{
			if (DataSourceObject is UbiExpression)
			{
				using (SbfContext context = SbfContext.FromExpressionContext(pEvalCtx))
				{
					UbiExpression expr = ValdazaElement.GetExpression(DataSourceObject);
					if (expr != null && expr.IsAssignable)
					{
						expr.SetValue(context, null, val);
					}
				}
			}
		}
		public void AssignDataSource(Render.RenderingContext ctx, Object obj)
		{
			AssignDataSource(ctx.CompileContext, ctx.EvalContext, obj);
		}

		public Object GetDataSource(Render.RenderingContext ctx)
		{
			return GetDataSource(ctx.CompileContext, ctx.EvalContext, true, GetDataSourceType(ctx.CompileContext));
		}

		public Object GetDataSource(ValdazaSession session)
		{
			return GetDataSource(session.CompileContext, session.EvalContext, true, GetDataSourceType(session.CompileContext));
		}

		/// <summary>
		/// Virtual hook; returns false here.
		/// </summary>
		public virtual bool DirectRefresh()
		{
			return false;
		}

		/// <summary>
		/// True whenever a data source value was set or parsed, judged on the unevaluated value, so
		/// an expression that evaluates to null still counts as bound.
		/// </summary>
		public bool IsDatabound
		{
			get
			{
				return ValdazaElement.GetInitialValue(this.DataSourceObject) != null;
			}
		}

		/// <summary>
		/// Returns null when no domain is set and throws when one is set but yields no type
		/// constant. Callers use the null result to decide whether to push a "this" type.
		/// </summary>
		public virtual Object GetDataSourceType(ProgCompileContext cCtx)
		{
			if (this._dataSourceType == null)
			{
				return null;
			}
			var type = this._dataSourceType.TypeConstant;
			if (type == null)
			{
				throw new UbiException("bad domain: " + ValdazaElement.GetInitialValue(_dataSourceType));
			}
			return type;
		}

		public ValdazaElement GetSubElement(Render.RenderingContext ctx)
		{
			return GetSubElement(ctx.CompileContext, ctx.EvalContext, true);
		}

		/// <summary>
		/// Keeps only the element and drops the sub context name. The element is null only when the
		/// sub element value is null.
		/// </summary>
		public ValdazaElement GetSubElement(ProgCompileContext compileContext, ProgEvalContext pEvalCtx, bool isoleBest)
		{
			return (ValdazaElement)GetSubElement(compileContext, pEvalCtx, SubElementObject, this, isoleBest)[0];
		}

		/// <summary>
		/// Resolve sub element name
		/// </summary>
		/// <param name="compileContext"></param>
		/// <param name="atb"></param>
		/// <param name="baseElm"></param>
		/// <returns></returns>
		public static Object[] GetSubElement(ProgCompileContext compileContext, ProgEvalContext evalCtx, Object atb, ValdazaElement baseElm, bool isoleBest)
		{
			// Slot 0 holds the resolved element and slot 1 holds the sub context name. Both stay
			// null when the value is null.
			Object[] result = new Object[2];

			String resourceName;
			String elmName;
			String subContextName = null;
			ValdazaResource res = null;

			String val = ValdazaElement.GetStringValue(atb, evalCtx);

			if (val == null)
			{
				return result;
			}
			// analyze the resource.elmname
			int index;
			int indexEnd = -1;
			// A "[" takes precedence over ".". In "page[grid]ctx" the part before "[" names the
			// page, the part before "]" names the element, and the text after "]" is the sub
			// context.
			index = val.IndexOf("[");
			indexEnd = val.IndexOf("]");
			if (index < 0)
			{
				// Dot form: "page.grid.ctx" splits at the first two dots. "page.grid" has no
				// second dot, so the element runs to the end and there is no sub context.
				index = val.IndexOf(".");
				indexEnd = val.IndexOf(".", index + 1);
				if (indexEnd < 0)
				{
					indexEnd = val.Length;
				}
			}

			if (index < 0)
			{
				// Tilde form: "page~grid" names the page and the element, and never has a sub
				// context.
				index = val.IndexOf("~");
				indexEnd = val.Length;
			}
			if (index >= 0)
			{
				resourceName = UbiString.SubString(val, 0, index);
				elmName = UbiString.SubString(val, index + 1, indexEnd);
				// A sub context exists only when the element name ends before the end of the
				// value.
				if (indexEnd < val.Length)
				{
					subContextName = UbiString.SubString(val, indexEnd + 1);
				}
				// The page lookup goes through evalCtx.CompileContext, not the compileContext
				// argument, so evalCtx must be non-null in every separator form.
				ValdazaResource pageResource = (ValdazaResource)evalCtx.CompileContext.GetResource(ValdazaResourceStrings.PAGE_RESOURCE, resourceName);
				ValdazaResource resourceToUse = pageResource;
				if (isoleBest)
				{
					resourceToUse = (ValdazaResource)ValdazaSession.GetCurrentVariant(evalCtx.Session, pageResource);
				}
				res = resourceToUse;
			}
			else
			{
				resourceName = null;
				elmName = val;
				subContextName = null;
				// With no separator, the whole value is an element name searched in the base
				// element's own parent resource.
				res = baseElm.ParentResource;
			}
			if (elmName != null)
			{
				// A missing page and a missing element both throw, so a non-null value never
				// returns a null element.
				if (res == null)
				{
					throw UbiCore.InternalError("can't resolve resource name : " + resourceName + " and val " + val);
				}
				result[0] = res.SearchElementByName(compileContext, evalCtx, elmName);
				if (result[0] == null)
				{
					throw ErrorHelper.GetValdazaError(null, "can't resolve : " + val);
				}
			}
			result[1] = subContextName;

			return result;
		}

		/// <summary>
		/// Searches this element's own children first. It then searches the referenced resource and
		/// each of its NextNode siblings, unless isIgnoreSearch says not to. The resource is
		/// resolved without a variant swap but is compiled if it was found by name.
		/// </summary>
		public override ValdazaElement SearchElementByName(ProgCompileContext compileContext, ProgEvalContext evalContext, String elmName)
		{
			ValdazaElement result = base.SearchElementByName(compileContext, evalContext, elmName);
			if (result != null)
			{
				return result;
			}

			ValdazaElement res = GetResource(compileContext, evalContext, false);
			if (res != null && !isIgnoreSearch())
			{
				if (res is ValdazaResource)
				{
					for (ValdazaResource sRes = (ValdazaResource)res; sRes != null; sRes = (ValdazaResource)sRes.NextNode)
					{
						ValdazaElement found = sRes.SearchElementByName(compileContext, evalContext, elmName);
						if (found != null)
						{
							return found;
						}
					}
				}
				else
				{
					return res.SearchElementByName(compileContext, evalContext, elmName);
				}
			}
			return null;
		}

		/// <summary>
		/// Same resolution as GetSubElement, with the session variant, keeping only the element.
		/// GetSourceControl below works the same way.
		/// </summary>
		public static ValdazaElement GetOutputControl(ProgCompileContext compileContext, ProgEvalContext evalCtx, Object outputControl, ValdazaElement elm)
		{
			ValdazaElement outCntrl = (ValdazaElement)GetSubElement(compileContext, evalCtx, outputControl, elm, true)[0];
			return outCntrl;
		}


		/// <summary>
		/// Marks a render element as a popup and gives both its out and in sub contexts the parsed
		/// sub context name. GetPopupInControl below sets only the in side.
		/// </summary>
		public static ValdazaElement GetPopupOutControl(ProgCompileContext compileContext, ProgEvalContext evalCtx, Object popupControl, ValdazaElement elm)
		{
			Object[] sub = GetSubElement(compileContext, evalCtx, popupControl, elm, true);
			ValdazaElement popUpControl = (ValdazaElement)sub[0];
			if (popUpControl is ValdazaRenderElement)
			{
				((ValdazaRenderElement)popUpControl).PopupMode = true;
				((ValdazaRenderElement)popUpControl).PopupOutSubContext = (String)sub[1];
				((ValdazaRenderElement)popUpControl).PopupInSubContext = (String)sub[1];
			}
			return popUpControl;
		}

		public static ValdazaElement GetPopupInControl(ProgCompileContext compileContext, ProgEvalContext evalCtx, Object popupControl, ValdazaElement elm)
		{
			Object[] sub = GetSubElement(compileContext, evalCtx, popupControl, elm, true);
			ValdazaElement popUpControl = (ValdazaElement)sub[0];
			if (popUpControl is ValdazaRenderElement)
			{
				((ValdazaRenderElement)popUpControl).PopupMode = true;
				((ValdazaRenderElement)popUpControl).PopupInSubContext = (String)sub[1];
			}
			return popUpControl;
		}

		public static ValdazaElement GetSourceControl(ProgCompileContext compileContext, ProgEvalContext evalCtx, Object sourceControl, ValdazaElement elm)
		{
			ValdazaElement sourceCntrl = (ValdazaElement)GetSubElement(compileContext, evalCtx, sourceControl, elm, true)[0];
			return sourceCntrl;
		}

		/// <summary>
		/// Raw string forms of the resource and data source values, with no lookup.
		/// </summary>
		public String GetResourceSt(ProgEvalContext ctx)
		{
			return GetStringValue(ResourceObj, ctx);
		}

		public String GetDatasourceSt(ProgEvalContext ctx)
		{
			return GetStringValue(DataSourceObject, ctx);
		}

		/// <summary>
		/// Resource type name used to look up a resource by name; null here, so subclasses override
		/// it to pick their kind. Hidden from property browsing.
		/// </summary>
		[Browsable(false)]
		public virtual String SubResourceType
		{
			get
			{
				return null;
			}
		}

		#endregion

		/// <summary>
		/// Construcor
		/// </summary>
		/// <param name="factory">Factory of the Element</param>
		/// <param name="parent">Parent of the Element</param>
		public ValdazaRenderChainedElement(Factory factory, Object parent) : base(factory, parent)
		{
		}

		/// <summary>
		/// The getter formats the stored parsed value back to text, and the setter parses text into
		/// an element, a name or an expression.
		/// </summary>
		[Category("Data")]
		public String Resource
		{
			get
			{
				return Format(ResourceObj);
			}
			set
			{
				ResourceObj = ValdazaElement.Parse(value);
			}
		}

		public String GetResource(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(this.ResourceObj, evalCtx);
		}

		/// <summary>
		/// Setting text here leaves the inline flag unchanged, so a later name is still looked up
		/// only if SetDataSource was never called.
		/// </summary>
		[Category("Data")]
		public String DataSource
		{
			get
			{
				return Format(DataSourceObject);
			}
			set
			{
				DataSourceObject = ValdazaElement.Parse(value);
			}
		}

		public String GetDataSource(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(this.DataSourceObject, evalCtx);
		}

		[Category("Data")]
		public String SubElement {
			get
			{
				return Format(SubElementObject);
			}
			set
			{
				SubElementObject = ValdazaElement.Parse(value);
			}
		}

		public String GetSubElement(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(this.SubElementObject, evalCtx);
		}

		/// <summary>
		/// Name of the dataSource domain
		/// </summary>
		[Category("Data")]
		public String DataSourceType
		{
			get
			{
				return Format(_dataSourceType);
			}
			set
			{
				// The parsed value must be a UbiExpression or null, otherwise the cast throws.
				_dataSourceType = (UbiExpression)ValdazaElement.Parse(value);
			}
		}

		public String GetDataSourceType(ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(this._dataSourceType, evalCtx);
		}

		[Category("Data")]
		public Object NumberColunm { get; set; }

		/// <summary>
		/// Defaults to one column when no value is set.
		/// </summary>
		public int GetNumberColunm()
		{
			if (this.NumberColunm == null)
			{
				return 1;
			}
			return UbiInteger.Unbox(this.NumberColunm);
		}

		/// <summary>
		/// Used for compiling Expressions.
		/// Called from CompileForMe
		/// </summary>
		/// <param name="compileContext"></param>
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			// Replaces each stored value with its compiled form. The data source type is left out
			// because CompileI compiles it before this call.
			base.CompileExpression(compileContext);
			this.ResourceObj = ValdazaElement.Compile("ValdazaRenderChainedElement@resource", ResourceObj, compileContext);
			this.DataSourceObject = ValdazaElement.Compile("ValdazaRenderChainedElement@dataSource", DataSourceObject, compileContext);
			this.SubElementObject = ValdazaElement.Compile("ValdazaRenderChainedElement@subElement", SubElementObject, compileContext);
		}
		public virtual bool isIgnoreChildAtDesignTime()
		{
			return true;
		}
		/// <summary>
		/// Returning true in a subclass stops SearchElementByName from descending into the
		/// referenced resource.
		/// </summary>
		public virtual bool isIgnoreSearch()
		{
			return false;
		}

		/// <summary>
		/// Only an element resource is deep-cloned here, with the new clone as its parent, so the
		/// copy does not share it with the source.
		/// </summary>
		public override object Clone(ValdazaElement parentElement)
		{
			ValdazaRenderChainedElement result = (ValdazaRenderChainedElement)base.Clone(parentElement);
			if (ResourceObj is ValdazaElement)
			{
				ValdazaElement x= (ValdazaElement)((ValdazaElement)ResourceObj).Clone(result);
				 result.SetResource(x);
			}

			return result;
		}

		/// <summary>
		/// An inline element resource is written as child XML, using the prefixes of its own
		/// resource type's factory. That factory must exist for the resource type.
		/// </summary>
		protected override void UpdateXmlChild(ValdazaWorld world, XmlDocument doc, XmlNode parentNode, String subResourceType, String prefix, String classPrefix)
		{
			base.UpdateXmlChild(world, doc, parentNode, subResourceType, prefix, classPrefix);

			if (ResourceObj is ValdazaElement)
			{
				ValdazaElement res = (ValdazaElement)ResourceObj;
				String resourceType = res.ResourceType;
				ValdazaResourceFactory resFact = world.GetResourceFactory(resourceType);
				res.UpdateXml(world, doc, parentNode, resourceType, resFact.ResourcePrefix, resFact.ClassPrefix);
			}
		}

		/// <summary>
		/// The resource is resolved without a variant swap or compiling, with a null eval context.
		/// The "&amp;&amp;" short-circuits, so once any step returns false the remaining chained
		/// resources are not visited.
		/// </summary>
		public override bool PropagateOperation(UbiOperation operation, UbiOperationParameter parameter)
		{
			bool result = base.PropagateOperation(operation, parameter);

			ProgCompileContext ctx = ((ValdazaBaseOperation)operation).ProgCompileContext;
			Object element = this.GetResource(ctx, null, false, null, true);
			if (element is ValdazaResource)
			{
				// propagate operation in all sub resources that may exist
				for (ValdazaResource res = (ValdazaResource)element; res != null; res = (ValdazaResource)res.NextNode)
				{
					result = result && res.PropagateOperation(operation, parameter);
				}
			}
			else if (element is ValdazaElement)
			{
				// propagate operation in all sub only elements that may exist
				ValdazaElement res = (ValdazaElement)element;
				result = result && res.PropagateOperation(operation, parameter);
			}
			return result;

		}
		/// <summary>
		/// Applies the operation to each stored expression in a fixed order and stops at the first
		/// one that returns false.
		/// </summary>
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			return true
				   && base.PropagateOperationToExpression(operation, parameter)
				   && operation.ApplyTo(ValdazaElement.GetExpression(ResourceObj), parameter)
				   && operation.ApplyTo(ValdazaElement.GetExpression(DataSourceObject), parameter)
				   && operation.ApplyTo(ValdazaElement.GetExpression(SubElementObject), parameter)
				   && operation.ApplyTo(ValdazaElement.GetExpression(_dataSourceType), parameter)
			   ;
		}
	}
}

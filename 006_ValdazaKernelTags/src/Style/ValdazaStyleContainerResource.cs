/*
 * Abstract base for resources that refer to a style by name and feed it into the rendering style
 * context. A name is resolved through the compile context's lookup of the style resource type,
 * optionally swapped for the session's current variant, and compiled before use; an element passed
 * in directly is compiled and returned as is. BeginRender and later refreshes fetch the
 * "StyleContext" extender and add the resolved ValdazaStyle to it. In design mode BeginRender
 * falls back to a lookup of "default" when nothing resolves.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Http;

using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Server;

using Valdaza.Kernel.Tags.Style.Helpers;
using System.ComponentModel;


namespace Valdaza.Kernel.Tags.Style {
	
	[Serializable()]
	[Domain("ValdazaStyle", "ValdazaStyleContainerResource", BaseDomain="ValdazaResource")]
	public abstract class ValdazaStyleContainerResource: ValdazaResource {
		#region ProgEval protocol
		#region - ValdazaResource -
		/// <summary>
		/// Resolves this resource's own StyleResource value; isoleBest decides whether the
		/// session's current variant replaces the resource that was found.
		/// </summary>
		public ValdazaElement GetStyleResource(ProgEvalContext pEvalCtx, bool isoleBest) {
			return GetStyleResource(pEvalCtx, isoleBest, StyleResource);
		}
		/// <summary>
		/// Static, so callers can resolve any style reference, as BeginRender does with the literal
		/// "default".
		/// </summary>
		public static ValdazaElement GetStyleResource(ProgEvalContext pEvalCtx, bool isoleBest, object style) {
			// get Style element
			//=======================
			if (style is ValdazaElement) {
				ValdazaElement tmpElem = (ValdazaElement) style;
				tmpElem.Compile(pEvalCtx.CompileContext, false);
				return tmpElem;
			}
			
			// Any value that is not an element is first evaluated to a name. For example, a
			// StyleResource of "blue" asks the compile context for the style-type resource called
			// "blue".
			string name = GetStringValue(style, pEvalCtx);
			ValdazaResource resource = pEvalCtx.CompileContext.GetResource(ValdazaResourceStrings.STYLE_RESOURCE, name);
			
			ValdazaResource tmp = resource;
			// With isoleBest set, the session's current variant of the found resource is returned
			// instead, and it may be a different object.
			if (isoleBest) tmp = (ValdazaResource) ValdazaSession.GetCurrentVariant(pEvalCtx.Session, resource);
			// When nothing was found, null is returned without compiling, which is why the render
			// methods test for null.
			if (tmp != null) tmp.Compile(pEvalCtx.CompileContext, false);
			return tmp;
		}
		#endregion
		/// <summary>
		/// Rendering always asks for the session variant.
		/// </summary>
		public ValdazaElement GetStyleResource(Valdaza.Kernel.Core.Render.RenderingContext ctx) {
			return GetStyleResource(ctx.EvalContext, true);
		}
		/// <summary>
		/// Evaluates the StyleResource text into a name without looking up the resource itself.
		/// </summary>
		public string GetStyleResourceName(ProgEvalContext ctx) {
			return GetStringValue(this.StyleResource, ctx);
		}
		#endregion
 
		/// <summary>
		/// Registered with an empty tag name and prefix, because this factory refuses to create
		/// instances.
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaStyleContainerResource", "", "", typeof(ValdazaStyleContainerResource));
		public class Factory : ValdazaResource.Factory {
			readonly UbiValdazaProperty _styleResourceProperty;

			/// <summary>
			/// Being internal, this constructor can only be called from within the same assembly.
			/// </summary>
			internal Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
			: base(name, valdazaTagName, valdazaTagPrefix, tp) {
				_styleResourceProperty = new UbiValdazaProperty(this, "styleResource", "styleresource", UbiString.DefaultDomain);
			}
			
			#region Properties and methods
			public override bool IsAbstract {
				get { return true; }
			}
			/// <summary>
			/// Throws UbiException on every call; instances exist only through subclasses, which
			/// pass their own factory to the constructor.
			/// </summary>
			public override UbiSerializableObject CreateObject(Object parent) {
				throw new UbiException("cannot alloc instance of an abstract class");
			}
			#endregion
		}
		
		public ValdazaStyleContainerResource(Factory factory, object parent)
		: base(factory, parent) {
		}

		[ReadOnly(true)]
		[Category("Style")]
		public string StyleResource { get; set; }
		/// <summary>
		/// Returns the raw StyleResource text, unlike GetStyleResourceName, which evaluates it.
		/// </summary>
		public string GetStyleResource(ProgEvalContext evalCtx) { return this.StyleResource; }
		
		#region CompileExpression
		protected override void  CompileExpression(ProgCompileContext compileContext){
			base.CompileExpression(compileContext);
		}
		#endregion
		#region Operation Cycle
		public override bool PropagateOperationToExpression (UbiOperation operation, UbiOperationParameter parameter) {
			return    base.PropagateOperationToExpression(operation, parameter);
		}
		#endregion 
		#region Render 	
		public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange) {
			// When GetExtender yields null, rendering continues with no style registered.
			ValdazaStyleContext styleCtx = (ValdazaStyleContext)ctx.GetExtender("StyleContext");
			
			if(styleCtx!=null) {
				// The cast assumes a style resource lookup returns an ValdazaStyle; a different
				// element type would throw here.
				ValdazaStyle resource = (ValdazaStyle)GetStyleResource(ctx);
				if(resource!=null) {
					styleCtx.AddStyleResource(resource);
				} else if (UbiCore.IsDesignMode) {
					resource = (ValdazaStyle)GetStyleResource(ctx.EvalContext, true, "default");
					styleCtx.AddStyleResource(resource);
				}
			}
			return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
		}

		public override ValdazaRenderElement BeginRefresh(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh) {
			// The first refresh returns this element directly, skipping both the style
			// registration and the base refresh.
			if(firstRefresh) return this;
			
			ValdazaStyleContext styleCtx = (ValdazaStyleContext)ctx.GetExtender("StyleContext");
			if(styleCtx!=null) {
				// Later refreshes register the style again, but without the design-mode fallback
				// that BeginRender uses.
				ValdazaStyle resource = (ValdazaStyle)GetStyleResource(ctx);
				if(resource!=null) styleCtx.AddStyleResource(resource);
			}
			return base.BeginRefresh(ctx, elm, hostControl, parentHostContainer, firstRefresh);
		}
		public override ValdazaRenderElement EndRefresh(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh) {
			return base.EndRefresh(ctx, elm, hostControl, parentHostContainer, firstRefresh);
		}
		#endregion
	}
}

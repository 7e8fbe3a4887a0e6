/*
 * Defines the "calendar" tag under "valdaza-render" as a render action element whose image and alt
 * attributes are expressions, while border, size, length, the mouse scripts and window mode are
 * plain strings. Expression text is parsed on set, compiled by CompileExpression and evaluated
 * later with a ProgEvalContext. Several getters substitute defaults when nothing was set.
 * GetImageOff and GetImageOn build file names from the evaluated image name and resolve them
 * through the RenderingContext. During CompileI, after the base compilation, the target control is
 * looked up once as a validation step.
 */
namespace Valdaza.Kernel.Tags.Render
{
	using System;
	using System.ComponentModel;

	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Domains;
	using Valdera.Kernel.Expressions;

	using Valdaza.Kernel.Core;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.CoreEnums;
	using Valdaza.Kernel.Core.FileManager;
	using Valdaza.Kernel.Core.Render;

	using Sage.Shared.Core;


	public sealed class valdaza_calendar : ValdazaRenderActionElement
	{
        private Object _image;
        private Object _alt;
        
		public valdaza_calendar(Object parent) 
			: base(FACTORY, parent)
		{
		}

		#region property explicit accessors

		[Category("BaseParameter")]
		public string Image
		{
            get
            {
                return Format(_image);
            }
			set
			{
				_image = Parse(value);
			}
		}

		public String GetImage(ProgEvalContext evalCtx)
		{
			// Falls back to "icon_calendar" only when no image expression is stored; an evaluated
			// empty string is returned as is.
			return (null==_image)?
				"icon_calendar":GetStringValue(_image, evalCtx);
		}

		[Category("BaseParameter")]
		public string Alt
		{
            get
            {
                return Format(_alt);
            }
			set
			{
				_alt = Parse(value);
			}
		}

		public String GetAlt(ProgEvalContext evalCtx)
		{
			return GetStringValue(_alt, evalCtx);
		}

		[Category("Format")]
		public string Border { get; set; }

		public String GetBorder()
		{
			// Only null yields "0"; an empty Border string passes through unchanged.
			return null==Border? "0":Border;
		}

		[Category("Format")]
		public string Size { get; set; }

		public String GetSize()
		{
			return Size;
		}

		[Category("Format")]
		public string Length { get; set; }

		public String GetLength()
		{
			return Length;
		}

		[Category("Scripting")]
		public string OnMouseOver { get; set; }

		public String GetOnMouseOver()
		{
			return OnMouseOver;
		}

		[Category("Scripting")]
		public string OnMouseOut { get; set; }

		public String GetOnMouseOut()
		{
			return OnMouseOut;
		}

		[Category("BaseParameter")]
		public string WindowMode { get; set; }

		public String GetWindowMode()
		{
			// Defaults to "div" when WindowMode is null; any other value, including an empty
			// string, is returned unchanged.
			return null==WindowMode ?
				"div" : WindowMode;
		}
		#endregion
		
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
			// Both expressions are compiled after the base; GetImage and GetAlt depend on this
			// replacement having happened.
			_image = Compile("valdaza_calendar@image", _image, compileContext);
			_alt = Compile("valdaza_calendar@alt", _alt, compileContext);
        }
		#region Case refactoring

		/// <summary>
		/// Perform operation on every expression element contained in this instance.
		/// This method is called during the design-time initialization sequence.
		/// What this function really does is simply allow automatic refactoring 
		/// when changing the name of a property.
		/// </summary>
		/// <param name="operation">The operation to perform.</param>
		/// <param name="parameter">A parameter to the operation to perform.</param>
		/// <returns>A boolean indicating whether the propagation has to continue or not.</returns>
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			// Evaluation order is base, then image, then alt; a false from any step skips the
			// later ones and stops propagation.
			return 
				true &&
				base.PropagateOperationToExpression(operation, parameter) &&
				operation.ApplyTo(GetExpression(_image), parameter) &&
				operation.ApplyTo(GetExpression(_alt), parameter);
		}
		#endregion

		public FileEntry GetImageOff(RenderingContext ctx)
		{
			// Appends "_off" to the evaluated image name, so with no image set the lookup is for
			// "icon_calendar_off".
			return ctx.GetFileEntry(GetImage(ctx.EvalContext) + "_off");
		}

		public FileEntry GetImageOn(RenderingContext ctx)
		{
			// Tries the "_over" variant first and falls back to "_on" only when that lookup
			// returns null; for image "icon_calendar" it checks "icon_calendar_over", then
			// "icon_calendar_on". GetImage is evaluated a second time for the fallback.
			var entry = ctx.GetFileEntry(GetImage(ctx.EvalContext) + "_over");
			return entry == null ? ctx.GetFileEntry(GetImage(ctx.EvalContext) + "_on") : entry;
		}

		public ValdazaElement GetTargetControl(ProgCompileContext compileContext, ProgEvalContext evalCtx)
		{
			// Resolves the element named by Target through the shared output-control lookup,
			// passing this element along with both contexts.
			return ValdazaRenderChainedElement.GetOutputControl(compileContext, evalCtx, Target, this);
		}

		#region Compilation

		public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
		{
			// Base compilation runs first; the lookup afterwards passes a null eval context and
			// discards its result, serving only as a check on Target.
			base.CompileI(compileContext, ignoreChild);

			//validate control
			GetTargetControl(compileContext, null);
		}
		#endregion

		#region Factory

		static public Factory FACTORY =
			new Factory("valdaza_calendar", "calendar", "valdaza-render", typeof(valdaza_calendar));

		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : ValdazaRenderActionElement.Factory
		{
			public readonly UbiValdazaProperty ImageProperty;
			public readonly UbiValdazaProperty AltProperty;
			public readonly UbiValdazaProperty BorderProperty;
			public readonly UbiValdazaProperty SizeProperty;
			public readonly UbiValdazaProperty LengthProperty;
			public readonly UbiValdazaProperty OnMouseOverProperty;
			public readonly UbiValdazaProperty OnMouseOutProperty;
			public readonly UbiValdazaProperty WindowModeProperty;

			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// Image and Alt are registered with Compiled mode, matching the two fields
				// compiled in CompileExpression; the remaining six properties are registered
				// without a mode.
				ImageProperty = new UbiValdazaProperty(this, "image", "image", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Compiled);
				AltProperty = new UbiValdazaProperty(this, "alt", "alt", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Compiled);
				BorderProperty = new UbiValdazaProperty(this, "border", "border", UbiString.DefaultDomain);
				SizeProperty = new UbiValdazaProperty(this, "size", "size", UbiString.DefaultDomain);
				LengthProperty = new UbiValdazaProperty(this, "length", "length", UbiString.DefaultDomain);
				OnMouseOverProperty = new UbiValdazaProperty(this, "onMouseOver", "onmouseover", UbiString.DefaultDomain);
				OnMouseOutProperty = new UbiValdazaProperty(this, "onMouseOut", "onmouseout", UbiString.DefaultDomain);
				WindowModeProperty = new UbiValdazaProperty(this, "windowMode", "windowMode", UbiString.DefaultDomain);
			}

			#region Generic properties

			public override UbiSerializableObject CreateObject(Object parent)
			{
				return new valdaza_calendar(parent);
			}

			public override bool IsEditEnabled
			{
				get { return true; }
			}

			public override bool IsAbstract
			{
				get { return false; }
			}
			#endregion
		}
		#endregion
	}
}

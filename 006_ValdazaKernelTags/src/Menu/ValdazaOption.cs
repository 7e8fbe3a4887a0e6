/*
 * Describes one menu option element. Prompt, image, sub-option menu and sub-option are stored as
 * parsed values that may be expressions. CompileExpression compiles them, and the Get methods
 * evaluate them per context. IsOpen and SubPage are plain stored values that are never parsed or
 * compiled. The nested Factory registers one property per attribute and marks only the four
 * expression-capable ones Scriptable. MenuNodeInfo reads these getters to build a runtime menu
 * entry.
 */
namespace Valdaza.Kernel.Tags.Menu
{
	using System;
	using System.ComponentModel;
	using Valdaza.Kernel.Core.CoreElements;
	using Valdaza.Kernel.Core.CoreEnums;
	using Valdaza.Kernel.Core.Compiler;
	using Valdaza.Kernel.Core.Resource;
	using Valdera.Desktop.Design;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Expressions;
	using Valdera.Kernel.Meta;
	
	public sealed class ValdazaOption : ValdazaRenderActionElement
	{
		public override string ResourceType => ValdazaResourceStrings.MENU_RESOURCE;

		/// <summary>
		/// The four fields hold whatever Parse returned for the markup or designer text, and after
		/// CompileExpression they hold the compiled form. Format turns them back into the text the
		/// property shows.
		/// </summary>
		private Object _prompt;

		private Object _image;

		private Object _subOptionMenu;

		private Object _subOption;

		public ValdazaOption(Object parent) : base(FACTORY, parent) { }

		[Category("BaseParameter")]
		
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiNullEnumConverter))]
		public string Prompt
		{
			get	{
				return Format(_prompt);
			}
			set	{
					_prompt = Parse(value);
			}
		}

		public string GetPrompt(ProgEvalContext evalCtx)
		{
			return GetStringValue(_prompt, evalCtx);
		}

		[Category("BaseParameter")]
		public string Image
		{
			get	{
				return Format(_image);
			}
			set	{
					_image = Parse(value);
			}
		}
		public string GetImage(ProgEvalContext evalCtx)
		{
			return GetStringValue(_image, evalCtx);
		}
		
		/// <summary>
		/// Kept as an untyped object that is null when the attribute is absent.
		/// </summary>
		[Category("BaseParameter")]
		
		[TypeConverter(typeof(Valdera.Desktop.Design.UbiBooleanConverter))]
		public Object IsOpen
		{
			get;
			set;		
		}
		
		/// <summary>
		/// Null gives false; any other value goes through UbiBoolean.Unbox.
		/// </summary>
		public bool GetIsOpen()
		{
			if (IsOpen == null) {
				return false;
			} else {
				return UbiBoolean.Unbox(IsOpen);
			}
		}

		/// <summary>
		/// Stored and returned verbatim; it is never parsed or compiled, unlike the scriptable
		/// properties.
		/// </summary>
		[Category("BaseParameter")]
		public string SubPage
		{
			get;
			set;		
		}
		
		public string GetSubPage()
		{
			return SubPage;
		}

		[Category("Data")]
		public string SubOptionMenu
		{
			get	{
				return Format(_subOptionMenu);
			}
			set	{
					_subOptionMenu = Parse(value);
			}
		}

		public string GetSubOptionMenu(ProgEvalContext evalCtx)
		{
			return GetStringValue(_subOptionMenu, evalCtx);
		}

		[Category("Data")]
		public string SubOption
		{
			get	{
				return Format(_subOption);
			}
			set	{
					_subOption = Parse(value);
			}
		}

		public string GetSubOption(ProgEvalContext evalCtx)
		{
			return GetStringValue(_subOption, evalCtx);
		}
				
		public new class Factory : ValdazaRenderActionElement.Factory
		{
			public readonly UbiValdazaProperty PromptProperty;
			public readonly UbiValdazaProperty ImageProperty;
			public readonly UbiValdazaProperty IsOpenProperty;
			public readonly UbiValdazaProperty SubPageProperty;
			public readonly UbiValdazaProperty SubOptionMenuProperty;
			public readonly UbiValdazaProperty SubOptionProperty;
			
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
			: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// isOpen and subPage are registered without a Scriptable mode, which matches their
				// properties skipping Parse and Compile.
				PromptProperty = new UbiValdazaProperty(this, "prompt", "prompt", 
					UbiString.DefaultDomain, ValdazaExpressionModeEnum.Scriptable);
				ImageProperty = new UbiValdazaProperty(this, "image", "image", 
					UbiString.DefaultDomain, ValdazaExpressionModeEnum.Scriptable);
				IsOpenProperty = new UbiValdazaProperty(this, "isOpen", "isOpen", 
					UbiBoolean.DefaultDomain);
				SubPageProperty = new UbiValdazaProperty(this, "subPage", "subPage", 
					UbiString.DefaultDomain);
				SubOptionMenuProperty = new UbiValdazaProperty(this, "subOptionMenu", "subOptionMenu", 
					UbiString.DefaultDomain, ValdazaExpressionModeEnum.Scriptable);
				SubOptionProperty = new UbiValdazaProperty(this, "subOption", "subOption", 
					UbiString.DefaultDomain, ValdazaExpressionModeEnum.Scriptable);
			}
			
			public override UbiSerializableObject CreateObject(Object parent)
			{
				return new ValdazaOption(parent);
			}

			public override bool IsEditEnabled => true;

			public override bool IsAbstract => false;
		}
		
		/// <summary>
		/// Registered with tag name "option" and prefix "valdaza-menu".
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaOption", "option", "valdaza-menu", typeof(ValdazaOption));
		/// <summary>
		/// Base expressions compile first, then each of the four scriptable fields, each under a
		/// "ValdazaOption@name" label; IsOpen and SubPage are left as they are.
		/// </summary>
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
			
			_prompt = Compile("ValdazaOption@prompt", _prompt, compileContext);
			_image = Compile("ValdazaOption@image", _image, compileContext);
			
			_subOptionMenu = Compile("ValdazaOption@subOptionMenu", _subOptionMenu, compileContext);
			_subOption = Compile("ValdazaOption@subOption", _subOption, compileContext);
		}

		/// <summary>
		/// The &amp;&amp; chain short-circuits: if the base or an earlier ApplyTo returns false,
		/// the later expressions are not visited. The order is base, prompt, image, subOptionMenu,
		/// subOption.
		/// </summary>
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			return true
				&& base.PropagateOperationToExpression(operation, parameter)
				&& operation.ApplyTo(GetExpression(_prompt), parameter)
				&& operation.ApplyTo(GetExpression(_image), parameter)
				&& operation.ApplyTo(GetExpression(_subOptionMenu), parameter)
				&& operation.ApplyTo(GetExpression(_subOption), parameter);
		} 

		/// <summary>
		/// Returns the raw evaluated value through GetValue, whereas GetSubOption converts it to a
		/// string.
		/// </summary>
		public Object GetSubOptionValue(ProgEvalContext evalCtx)
		{
			return GetValue(_subOption, evalCtx);
		}
	}
}

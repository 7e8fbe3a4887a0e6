/*
 * Defines the "button" tag under the "valdaza-render" prefix as a render action element with one
 * expression-valued attribute, prompt, and four plain string attributes. Prompt text is parsed
 * into an expression object when set, replaced by its compiled form in CompileExpression, and
 * evaluated against a ProgEvalContext by GetPrompt. The scripting strings are stored and returned
 * exactly as given. The nested Factory registers the attribute metadata, and the static FACTORY
 * instance is passed to the base by every new element's constructor.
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

	using Valdaza.Kernel.Tags.Enum;

	using Sage.Shared.Core;


	public sealed class valdaza_button : ValdazaRenderActionElement
	{
        /// <summary>
        /// Holds the parsed prompt expression, later swapped for its compiled form; stays null
        /// while Prompt has never been set.
        /// </summary>
        private Object _prompt;

		public valdaza_button(Object parent) 
			: base(FACTORY, parent)
		{
		}

		#region property explicit accessors

		[Category("BaseParameter")]
		public string Prompt
		{
            get
            {
                // Format gives back the text form of whatever expression object is stored, so
                // reading Prompt yields text rather than the parsed object.
                return Format(_prompt);
            }
			set
			{
				_prompt = Parse(value);
			}
		}

		public String GetPrompt(ProgEvalContext evalCtx)
		{
			// Relies on CompileExpression having already replaced _prompt with its compiled form.
			return GetStringValue(_prompt, evalCtx);
		}

		[Category("Scripting")]
		[Browsable(false)]
		public String OnBlur { get; set; }

		public String GetOnBlur()
		{
			return OnBlur;
		}

		[Category("Scripting")]
		[Browsable(false)]
		public String OnFocus { get; set; }

		public String GetOnFocus()
		{
			return OnFocus;
		}

		[Category("Scripting")]
		[Browsable(false)]
		public String OnChange { get; set; }

		public String GetOnChange()
		{
			return OnChange;
		}

		[Category("Scripting")]
		[Browsable(false)]
		public String Icon { get; set; }

		public String GetIcon()
		{
			return Icon;
		}
		#endregion
		
		protected override void CompileExpression(ProgCompileContext compileContext)
		{
			base.CompileExpression(compileContext);
			// Runs after the base so inherited attributes compile first; the key string identifies
			// this attribute during compilation.
			_prompt = Compile("valdaza_button@prompt", _prompt, compileContext);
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
			// The && chain short-circuits: if the base returns false, the prompt expression is
			// never visited and false is passed up.
			return
				true &&
				base.PropagateOperationToExpression(operation, parameter) &&
				operation.ApplyTo(GetExpression(_prompt), parameter);
		}
		#endregion

		#region Ajax

		public override string GetDefaultAjaxTarget(ProgEvalContext evalCtx)
		{
			// Always returns "section", whatever the evaluation context holds.
			return "section";
		}

		#endregion

		#region Factory

		static public Factory FACTORY =
			new Factory("valdaza_button", "button", "valdaza-render", typeof(valdaza_button));

		[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
		public class Factory : ValdazaRenderActionElement.Factory
		{
			public readonly UbiValdazaProperty PromptProperty;
			public readonly UbiValdazaProperty OnBlurProperty;
			public readonly UbiValdazaProperty OnFocusProperty;
			public readonly UbiValdazaProperty OnChangeProperty;
			public readonly UbiValdazaProperty IconProperty;
			
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
				: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// Only prompt is registered with Compiled mode, matching the single field compiled
				// in CompileExpression; the other four use the overload without a mode.
				PromptProperty = new UbiValdazaProperty(this, "prompt", "prompt", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Compiled);
				OnBlurProperty = new UbiValdazaProperty(this, "onBlur", "onblur", UbiString.DefaultDomain);
				OnFocusProperty = new UbiValdazaProperty(this, "onFocus", "onfocus", UbiString.DefaultDomain);
				OnChangeProperty = new UbiValdazaProperty(this, "onChange", "onchange", UbiString.DefaultDomain);
				IconProperty = new UbiValdazaProperty(this, "icon", "icon", UbiString.DefaultDomain);
			}

			#region Generic properties

			public override UbiSerializableObject CreateObject(Object parent)
			{
				return new valdaza_button(parent);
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

/*
 * Defines the label render tag. A static factory registers it under the "valdaza-render" prefix
 * and declares one property descriptor per tag attribute, each pairing a member name with its
 * attribute name and a value domain. Instances keep most attributes in plain auto-properties with
 * matching Get accessors. The prompt is different: it is held as a parsed value that may be an
 * expression, goes through Parse on assignment, is replaced by its compiled form in
 * CompileExpression, and is read per evaluation context through GetPrompt or GetPromptValue.
 */
using System;
using System.ComponentModel;

using System.Drawing.Design;

using Valdera.Desktop.Design;

using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Domains;

using Sage.Shared.Core;

using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;

using Valdaza.Kernel.Tags.Enum;


namespace Valdaza.Kernel.Tags.Render
{

    public sealed class valdaza_label : ValdazaRenderActionElement
    {
	/// <summary>
	/// Registers the tag as "label" under the "valdaza-render" prefix.
	/// </summary>
	public static Factory FACTORY = new Factory("valdaza_label", "label", "valdaza-render", typeof(valdaza_label));

	[GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
	public new class Factory : ValdazaRenderActionElement.Factory
	{
	    /// <summary>
	    /// One descriptor per tag attribute, built in the constructor from a camel-case name and a
	    /// markup name, e.g. "fontSize" with "font-size".
	    /// </summary>
	    public readonly UbiValdazaProperty PromptProperty;
	    public readonly UbiValdazaProperty OnMouseOverProperty;
	    public readonly UbiValdazaProperty OnMouseOutProperty;
	    public readonly UbiValdazaProperty ColorProperty;
	    public readonly UbiValdazaProperty FontFamilyProperty;
	    public readonly UbiValdazaProperty FontSizeProperty;
	    public readonly UbiValdazaProperty FontWeightProperty;
	    public readonly UbiValdazaProperty FontUnderlineProperty;
	    public readonly UbiValdazaProperty TextAlignProperty;
	    public readonly UbiValdazaProperty ParseTextProperty;
	    public readonly UbiValdazaProperty ForInputIdProperty;

	    public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
	    {
		// Prompt alone gets the Emitted flag and the EVALUATE expression mode; every other
		// attribute uses the shorter constructor that takes only a domain.
		this.PromptProperty = new UbiValdazaProperty(this, "prompt", "prompt", UbiString.DefaultDomain,
							 UbiProperty.Flags.Emitted, ValdazaExpressionModeEnum.EVALUATE);
		this.OnMouseOverProperty = new UbiValdazaProperty(this, "onMouseOver", "onmouseover", UbiString.DefaultDomain);
		this.OnMouseOutProperty = new UbiValdazaProperty(this, "onMouseOut", "onmouseout", UbiString.DefaultDomain);
		this.ColorProperty = new UbiValdazaProperty(this, "color", "color", UbiString.DefaultDomain);
		this.FontFamilyProperty = new UbiValdazaProperty(this, "fontFamily", "font-family", UbiString.DefaultDomain);
		this.FontSizeProperty = new UbiValdazaProperty(this, "fontSize", "font-size", UbiString.DefaultDomain);
		// Font weight and text alignment take domains built from their enum types rather than the
		// string domain, matching the nullable enum properties below.
		this.FontWeightProperty = new UbiValdazaProperty(this, "fontWeight", "font-weight", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaFontWeightEnum), true));
		this.FontUnderlineProperty = new UbiValdazaProperty(this, "fontUnderline", "font-underline", UbiString.DefaultDomain);
		this.TextAlignProperty = new UbiValdazaProperty(this, "textAlign", "text-align", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaAlignEnum), true));
		// The boolean domain here matches GetParseText, which unboxes the stored value as a
		// boolean.
		this.ParseTextProperty = new UbiValdazaProperty(this, "parseText", "parseText", UbiBoolean.DefaultDomain);
		this.ForInputIdProperty = new UbiValdazaProperty(this, "forInputId", "forInputId", UbiString.DefaultDomain);
	    }

	    /// <summary>
	    /// Builds a label for the given parent; the instance constructor binds it to the static
	    /// FACTORY.
	    /// </summary>
	    public override UbiSerializableObject CreateObject(object parent)
	    {
		return new valdaza_label(parent);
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
	/// Holds whatever Parse, Compile or AutoInit stored (a plain value or an expression), not a
	/// string, so it is read only through Format, GetStringValue, GetValue or GetExpression.
	/// </summary>
	object _prompt;
        // Member properties:

	public valdaza_label(object parent) : 
	    base(FACTORY, parent)
	{
	}


	[Category("BaseParameter")]
	public string Prompt
	{
	    get
	    {
		// Turns the stored value back into text for the property grid instead of exposing the raw
		// object.
		return this.Format(this._prompt);
	    }
	    set
	    {
		this._prompt = ValdazaElement.Parse(value);
	    }
	}
	/// <summary>
	/// Evaluates the stored prompt against evalCtx via GetStringValue, so an expression yields its
	/// value as a string in that context.
	/// </summary>
	public string GetPrompt(ProgEvalContext evalCtx)
	{
	    return ValdazaElement.GetStringValue(this._prompt, evalCtx);
	}
	[Category("Scripting")]
	public string OnMouseOver
	{ set; get; }
	public string GetOnMouseOver()
	{
	    return OnMouseOver;
	}
	[Category("Scripting")]
	public string OnMouseOut
	{ set; get; }
	public string GetOnMouseOut()
	{
	    return OnMouseOut;
	}
	[Category("Format")]
	[Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
	public string Color
	{ set; get; }
	public string GetColor()
	{
	    return Color;
	}
	public string FontFamily
	{ set; get; }
	public string GetFontFamily()
	{
	    return FontFamily;
	}
	public string FontSize
	{ set; get; }
	public string GetFontSize()
	{
	    return FontSize;
	}
	[Category("Format")]
	[TypeConverter(typeof(UbiNullEnumConverter))]
	public ValdazaFontWeightEnum? FontWeight
	{ set; get; }
	public ValdazaFontWeightEnum? GetFontWeight()
	{
	    return FontWeight;
	}
	[Category("Format")]
	[TypeConverter(typeof(UbiBooleanConverter))]
	public string FontUnderline
	{ set; get; }
	public string GetFontUnderline()
	{
	    return FontUnderline;
	}
	[Category("Format")]
	[TypeConverter(typeof(UbiNullEnumConverter))]
	public ValdazaAlignEnum? TextAlign
	{ set; get; }
	public ValdazaAlignEnum? GetTextAlign()
	{
	    return TextAlign;
	}
	[Browsable(false)]
	public object ParseText
	{ set; get; }
	/// <summary>
	/// An unset ParseText reads as false without calling Unbox; any other value is unboxed as a
	/// boolean.
	/// </summary>
	public bool GetParseText()
	{
	    if (ParseText == null)
	    {
		return false;
	    }

	    return UbiBoolean.Unbox(ParseText);
	}

	[Browsable(false)]
	public string ForInputId { set; get; }

        
        /// <summary>
        /// Runs the base compile first, then swaps _prompt for its compiled form under the key
        /// "valdaza_label@prompt", so the later getters read the compiled value.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
	{
	    base.CompileExpression(compileContext);
	    this._prompt = ValdazaElement.Compile("valdaza_label@prompt", this._prompt, compileContext);
	}

	/// <summary>
	/// Chained with &amp;&amp;: if the base call returns false, the prompt expression is never
	/// visited and false is returned; otherwise the result is what ApplyTo reports for the prompt.
	/// </summary>
	public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
	{
	    bool r = true;

	    r = r && base.PropagateOperationToExpression(operation, parameter);

	    r = r && operation.ApplyTo(ValdazaElement.GetExpression(this._prompt), parameter);

	    return r;
	}

	/// <summary>
	/// After base initialisation, seeds the prompt with the literal "label", stored directly
	/// without going through Parse.
	/// </summary>
	public override void AutoInit()
	{
	    base.AutoInit();

	    this._prompt = "label";
	}




	public object GetPromptValue(ProgEvalContext evalCtx)
	{
	    return ValdazaElement.GetValue(this._prompt, evalCtx);
	}
	/// <summary>
	/// Returns the expression's own domain when the prompt is an expression; a literal or unset
	/// prompt falls back to the default string domain. evalCtx is not used.
	/// </summary>
	public UbiDomain GetPromptDomain(ProgEvalContext evalCtx)
	{
	    if ((this._prompt is UbiExpression) && (this._prompt != null))
	    {
		return ((UbiExpression)(this._prompt)).Domain;
	    }

	    return UbiString.DefaultDomain;
	}


	/// <summary>
	/// Returns "section" for every context.
	/// </summary>
	public override string GetDefaultAjaxTarget(ProgEvalContext evalCtx)
	{
	    return "section";
	}

    }
}

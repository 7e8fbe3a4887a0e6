/*
 * Defines the shared base for chained form input tags: each attribute string is parsed into a
 * field, compiled in CompileExpression, and evaluated on demand against an evaluation context.
 * CompileI resolves BindingObject from the explicit binding attribute or, failing that, from the
 * element name, and clears it when binding is disabled. At render time BeginRender registers the
 * element in the session under its name or id, and the value getters read the live form value
 * through BindingObject, falling back to the initial value of the value attribute. The nested
 * Factory declares the descriptors for every attribute.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tools;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using System.Drawing;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Derived form input tags inherit from this class the attribute set, the binding resolution
    /// and the value lookup.
    /// </summary>
    public class valdaza_formelement_chained : ValdazaRenderChainedElement, ValdazaBindingObject
    {
        /// <summary>
        /// The factory registers the tag as "formelement_chained" under the "valdaza-render" prefix. It
        /// is abstract, so CreateObject throws, and only subclasses are instantiated.
        /// </summary>
        public static valdaza_formelement_chained.Factory FACTORY = new valdaza_formelement_chained.Factory("valdaza_formelement_chained", "formelement_chained", "valdaza-render", typeof(valdaza_formelement_chained));

        /// <summary>
        /// Each object field holds whatever Parse returned for its property string.
        /// CompileExpression replaces it with its compiled form, so the field is read through
        /// ValdazaElement helpers rather than cast.
        /// </summary>
        object _value;
        /// <summary>
        /// _binding is typed as UbiExpression, so the Binding setter and CompileExpression cast
        /// into it; a parse or compile result of any other non-null type throws
        /// InvalidCastException at that cast.
        /// </summary>
        UbiExpression _binding;
        object _prompt;
        object _maxLength;
        object _fontFamily;
        object _fontSize;
        object _fontStyle;
        object _fontWeight;
        object _fontUnderline;
        object _readOnly;
        object _mandatory;
        object _defaultFocus;

        /// <summary>
        /// Takes the factory as a parameter so each subclass can pass its own factory instead of
        /// this abstract one.
        /// </summary>
        public valdaza_formelement_chained(valdaza_formelement_chained.Factory factory, object parent)
            : base(factory, parent)
        {
        }

        [Category("BaseParameter")]
        public string Value
        {
            get
            {
                return Format(_value);
            }
            set
            {
                _value = Parse(value);
            }
        }

        /// <summary>
        /// Evaluates the value attribute itself in evalCtx; unlike
        /// GetStringValue(RenderingContext), it does not consult the form's bound value.
        /// </summary>
        public string GetValue(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_value, evalCtx);
        }

        [Category("Scripting")]
        public string Binding
        {
            get
            {
                return Format(_binding);
            }
            set
            {
                // The cast requires Parse to return null or a UbiExpression; any other result
                // throws InvalidCastException before the field is assigned.
                _binding = (UbiExpression)Parse(value);
            }
        }

        public string GetBinding(ProgEvalContext evalCtx)
        {
            // Evaluates the binding attribute to a string; the BindingObject used at render time
            // is resolved separately in CompileI.
            return ValdazaElement.GetStringValue(_binding, evalCtx);
        }

        [Category("BaseParameter")]
        public string Prompt
        {
            get
            {
                return Format(_prompt);
            }
            set
            {
                _prompt = Parse(value);
            }
        }

        public string GetPrompt(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_prompt, evalCtx);
        }

        /// <summary>
        /// Size is kept as plain text that is never parsed or compiled, so GetSize returns exactly
        /// what was assigned; its factory descriptor has no expression mode.
        /// </summary>
        [Category("Format")]
        public string Size { get; set; }

        public string GetSize()
        {
            return this.Size;
        }

        [Category("Format")]
        public string MaxLength
        {
            get
            {
                return Format(_maxLength);
            }
            set
            {
                _maxLength = Parse(value);
            }
        }

        public string GetMaxLength(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_maxLength, evalCtx);
        }

        /// <summary>
        /// Like Size, Color stays a plain string and takes no part in CompileExpression or
        /// PropagateOperationToExpression.
        /// </summary>
        [Category("Format")]
        public string Color { get; set; }

        public string GetColor()
        {
            return this.Color;
        }

        /// <summary>
        /// Stored as a raw object outside expression compilation; when it is true, CompileI clears
        /// BindingObject and the element reads only its default value.
        /// </summary>
        [Browsable(false)]
        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public object NoBinding { get; set; }

        public bool GetNoBinding()
        {
            // An unset NoBinding counts as false, so binding stays enabled by default; any other
            // value goes through UbiBoolean.Unbox.
            if (NoBinding == null) return false;
            return UbiBoolean.Unbox(NoBinding);
        }

        [Category("Format")]
        public string FontFamily
        {
            get
            {
                return Format(_fontFamily);
            }
            set
            {
                _fontFamily = Parse(value);
            }
        }

        public string GetFontFamily(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_fontFamily, evalCtx);
        }

        [Category("Format")]
        public string FontSize
        {
            get
            {
                return Format(_fontSize);
            }
            set
            {
                _fontSize = Parse(value);
            }
        }

        public string GetFontSize(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_fontSize, evalCtx);
        }

        [Category("Format")]
        public string FontStyle
        {
            get
            {
                return Format(_fontStyle);
            }
            set
            {
                _fontStyle = Parse(value);
            }
        }

        public string GetFontStyle(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_fontStyle, evalCtx);
        }

        [Category("Format")]
        public string FontWeight
        {
            get
            {
                return Format(_fontWeight);
            }
            set
            {
                _fontWeight = Parse(value);
            }
        }

        public string GetFontWeight(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_fontWeight, evalCtx);
        }

        [Category("Format")]
        public string FontUnderline
        {
            get
            {
                return Format(_fontUnderline);
            }
            set
            {
                _fontUnderline = Parse(value);
            }
        }

        public string GetFontUnderline(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetStringValue(_fontUnderline, evalCtx);
        }

        /// <summary>
        /// OnBlur, OnFocus and OnChange are plain strings with no compile step, and their getters
        /// return them unchanged.
        /// </summary>
        [Browsable(false)]
        [Category("Scripting")]
        public string OnBlur { get; set; }

        public string GetOnBlur()
        {
            return this.OnBlur;
        }

        [Browsable(false)]
        [Category("Scripting")]
        public string OnFocus { get; set; }

        public string GetOnFocus()
        {
            return this.OnFocus;
        }

        [Browsable(false)]
        [Category("Scripting")]
        public string OnChange { get; set; }

        public string GetOnChange()
        {
            return this.OnChange;
        }

        /// <summary>
        /// ReadOnly, Mandatory and DefaultFocus are stored as parsed expressions; their boolean
        /// results come from GetReadOnly, GetMandatory and GetDefaultFocus.
        /// </summary>
        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string ReadOnly
        {
            get
            {
                return Format(_readOnly);
            }
            set
            {
                _readOnly = Parse(value);
            }
        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string Mandatory
        {
            get
            {
                return Format(_mandatory);
            }
            set
            {
                _mandatory = Parse(value);
            }
        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string DefaultFocus
        {
            get
            {
                return Format(_defaultFocus);
            }
            set
            {
                _defaultFocus = Parse(value);
            }
        }

        public bool GetDefaultFocus(ProgEvalContext evalCtx)
        {
            // An absent defaultFocus attribute returns false without evaluating anything.
            if (_defaultFocus == null) return false;
            return ValdazaElement.GetBooleanValue(_defaultFocus, evalCtx);
        }

        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // The base expressions are compiled before this element's own fields.
            base.CompileExpression(compileContext);

            // The "valdaza_formelement_chained@..." keys name each compiled expression. Subclasses
            // share these keys because the prefix is fixed, not taken from the runtime type.
            _value = Compile("valdaza_formelement_chained@value", _value, compileContext);
            _binding = (UbiExpression)Compile("valdaza_formelement_chained@binding", _binding, compileContext);
            _prompt = Compile("valdaza_formelement_chained@prompt", _prompt, compileContext);
            _maxLength = Compile("valdaza_formelement_chained@maxLength", _maxLength, compileContext);
            _fontFamily = Compile("valdaza_formelement_chained@fontFamily", _fontFamily, compileContext);
            _fontSize = Compile("valdaza_formelement_chained@fontSize", _fontSize, compileContext);
            _fontStyle = Compile("valdaza_formelement_chained@fontStyle", _fontStyle, compileContext);
            _fontWeight = Compile("valdaza_formelement_chained@fontWeight", _fontWeight, compileContext);
            _fontUnderline = Compile("valdaza_formelement_chained@fontUnderline", _fontUnderline, compileContext);
            _readOnly = Compile("valdaza_formelement_chained@readOnly", _readOnly, compileContext);
            _mandatory = Compile("valdaza_formelement_chained@mandatory", _mandatory, compileContext);
            _defaultFocus = Compile("valdaza_formelement_chained@defaultFocus", _defaultFocus, compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // The && chain short-circuits: the base runs first, then the fields in declaration
            // order, and the first ApplyTo that returns false skips every later field and makes
            // the whole result false. The leading true only anchors the chain.
            return true &&
                base.PropagateOperationToExpression(operation, parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_value), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_binding), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_prompt), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_maxLength), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_fontFamily), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_fontSize), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_fontStyle), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_fontWeight), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_fontUnderline), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_readOnly), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_mandatory), parameter) &&
                operation.ApplyTo(ValdazaElement.GetExpression(_defaultFocus), parameter);
        }

        public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
        {
            base.CompileI(compileContext, ignoreChild);

            // Disabled binding, from the compile context or from the NoBinding attribute, clears
            // BindingObject even when an earlier compile set it, so _getValue falls back to the
            // default value.
            if (compileContext.IgnoreBinding || GetNoBinding())
            {
                BindingObject = null;
            }
            else if (BindingObject == null)
            {
                // An explicit binding attribute takes precedence over the name-derived one.
                if (_binding != null)
                {
                    BindingObject = _binding;
                }
                else
                {
                    string expr = this.Name; // e.g. "SLPLAN" or "ITMREFSALE.SAC_DATE01";
                    // Prefixes the name with "=" only when it contains no "=" anywhere, so
                    // "SLPLAN" becomes "=SLPLAN", while a name that already contains "=" is parsed
                    // as written.
                    if (expr.IndexOf("=") < 0) expr = "=" + expr;

                    try
                    {
                        // BindingObject is assigned before Compile, so if Compile throws in design
                        // mode the parsed but uncompiled value stays in place; if Parse itself
                        // throws, BindingObject stays null.
                        BindingObject = Parse(expr);
                        // Reuses the same compile key that CompileExpression uses for the explicit
                        // binding attribute.
                        BindingObject = (UbiExpression)Compile("valdaza_formelement_chained@binding", BindingObject, compileContext);
                    }
                    catch (Exception ex)
                    {
                        // Outside design mode the failure is wrapped with the expression text and
                        // rethrown; in design mode it is swallowed and the method returns
                        // normally.
                        if (!ValdazaServer.IsDesignModeS)
                        {
                            throw new UbiException(ex, "can't compile binding for : " + expr);
                        }
                    }
                }
            }
            else
            {
                // BindingObject is already set from an earlier compile. It is refreshed from
                // _binding only when an explicit binding exists, so a name-derived binding is kept.
                if (_binding != null) BindingObject = _binding;
            }
        }

        //----------------------------------- VALDAZA ------------------------------
        public object BindingObject { get; private set; }
        /// <summary>
        /// A null BindingObject yields null; a non-null value that is not a UbiExpression makes
        /// this cast throw InvalidCastException.
        /// </summary>
        public UbiExpression BindingExpression { get { return (UbiExpression)this.BindingObject; } }
        /// <summary>
        /// The two overloads differ only in passing supportMandatory; both hand the rendering
        /// context the binding, the evaluated name or id, and the evaluated read-only state.
        /// </summary>
        public void InitFormInputContext(RenderingContext ctx, bool supportMandatory)
        {
            ProgEvalContext evalCtx = ctx.EvalContext;
            ctx.InitFormInputContext(this.BindingExpression, this.GetNameOrId(evalCtx), GetReadOnly(evalCtx), supportMandatory);
        }
        public void InitFormInputContext(RenderingContext ctx)
        {
            ProgEvalContext evalCtx = ctx.EvalContext;
            ctx.InitFormInputContext(this.BindingExpression, this.GetNameOrId(evalCtx), GetReadOnly(evalCtx));
        }
        public bool GetReadOnly(ProgEvalContext evalCtx)
        {
            // Read-only resolution is delegated to valdaza_formelement, which also considers the
            // binding and NoBinding, so the explicit readOnly setting is not the only input.
            return valdaza_formelement.GetReadOnly(evalCtx, _readOnly, this.BindingExpression, NoBinding);
        }
        /// <summary>
        /// Passes the binding along with the mandatory setting to valdaza_formelement, which
        /// computes the result.
        /// </summary>
        public bool GetMandatory(ProgEvalContext evalCtx)
        {
            return valdaza_formelement.GetMandatory(evalCtx, _mandatory, this.BindingExpression);
        }

        public UbiDomain BindingDomain
        {
            get
            {
                UbiExpression binding = this.BindingExpression;
                // In design mode a raw binding yields no domain, so null is returned; otherwise
                // the domain is read from any non-null binding.
                if (binding is UbiRawExpression && ValdazaServer.IsDesignModeS)
                {
                    return null;
                }
                else
                {
                    return binding != null ? binding.Domain : null;
                }
            }
        }
        public bool IsRightAligned
        {
            get
            {
                UbiDomain domain = this.BindingDomain;
                // True only when a binding domain exists and its edit format is numeric; no
                // binding or no domain gives false.
                return domain != null ? domain.IsEditFormatNumeric : false;
            }
        }

        //--------------------------------- RENDER -----------------------------
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
        {
            // The mapping from form and name or id to this element is added before the base render
            // runs.
            ctx.Session.AddMaping(ctx.Form, this.GetNameOrId(ctx.EvalContext), this);
            return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
        }

        private object _getValue(RenderingContext ctx)
        {
            object val = null;

            BaseFormContainer form = ctx.BaseFormContainer;
            // The initial value of the value attribute serves as the default.
            object defVal = ValdazaElement.GetInitialValue(_value);
            object bindingExpression = this.BindingObject;
            // Both a form container and a binding are needed to read a live value; otherwise the
            // default is returned.
            if (form != null && bindingExpression != null)
            {
                val = form.GetValue(this.GetNameOrId(ctx.EvalContext), bindingExpression);
                // Only null triggers the fallback: if the form returns "" and the default is "X",
                // "" is kept; if it returns null, "X" is used.
                if (val == null && defVal != null) val = defVal;
            }
            else
            {
                val = defVal;
            }
            return val;
        }

        public string GetStringValue(RenderingContext ctx)
        {
            return ValdazaElement.GetStringValue(_getValue(ctx), ctx.EvalContext);
        }
        public bool GetBooleanValue(RenderingContext ctx)
        {
            // Uses the same lookup as GetStringValue but evaluates the result as a boolean.
            return ValdazaElement.GetBooleanValue(_getValue(ctx), ctx.EvalContext, false);
        }

        public object GetBindingValue(RenderingContext ctx)
        {
            object val = _getValue(ctx);
            // An empty string counts as no value, so "" from the form or the default comes back as
            // null, while " " is returned unchanged.
            if ((val is string) && (((string)val).Length == 0)) val = null;
            return val;
        }

        public string GetBindingKey(object value)
        {
            // With a binding domain, the key is the domain's edit-formatted text; without one it
            // is ToString of the value, and null stays null.
            UbiDomain dom = this.BindingDomain;
            if (dom != null)
            {
                return dom.EditFormat(value);
            }
            else
            {
                return value != null ? value.ToString() : null;
            }
        }

        //----------------------------------- FACT -----------------------------

        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public new class Factory : ValdazaRenderChainedElement.Factory
        {
            /// <summary>
            /// Each descriptor is built from this factory, two names and a domain, plus an
            /// expression mode for the attributes that the element parses and compiles.
            /// </summary>
            public readonly UbiValdazaProperty ValueProperty;
            public readonly UbiValdazaProperty BindingProperty;
            public readonly UbiValdazaProperty PromptProperty;
            public readonly UbiValdazaProperty SizeProperty;
            public readonly UbiValdazaProperty MaxLengthProperty;
            public readonly UbiValdazaProperty ColorProperty;
            public readonly UbiValdazaProperty NoBindingProperty;
            public readonly UbiValdazaProperty FontFamilyProperty;
            public readonly UbiValdazaProperty FontSizeProperty;

            public readonly UbiValdazaProperty FontStyleProperty;
            public readonly UbiValdazaProperty FontWeightProperty;
            public readonly UbiValdazaProperty FontUnderlineProperty;
            public readonly UbiValdazaProperty OnBlurProperty;
            public readonly UbiValdazaProperty OnFocusProperty;
            public readonly UbiValdazaProperty OnChangeProperty;
            public readonly UbiValdazaProperty ReadOnlyProperty;
            public readonly UbiValdazaProperty MandatoryProperty;
            public readonly UbiValdazaProperty DefaultFocusProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                // Binding is the only descriptor declared with OptionalExpression; every other
                // parsed attribute uses MandatoryExpression.
                BindingProperty = new UbiValdazaProperty(this, "binding", "binding", UbiString.DefaultDomain, ValdazaExpressionModeEnum.OptionalExpression);
                PromptProperty = new UbiValdazaProperty(this, "prompt", "prompt", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                SizeProperty = new UbiValdazaProperty(this, "size", "size", UbiString.DefaultDomain);
                MaxLengthProperty = new UbiValdazaProperty(this, "maxLength", "length", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                ColorProperty = new UbiValdazaProperty(this, "color", "color", UbiString.DefaultDomain);
                // NoBinding is the only descriptor with the boolean domain; readOnly, mandatory
                // and defaultFocus use the string domain even though they are evaluated as
                // booleans.
                NoBindingProperty = new UbiValdazaProperty(this, "noBinding", "nobinding", UbiBoolean.DefaultDomain);
                FontFamilyProperty = new UbiValdazaProperty(this, "fontFamily", "font-family", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                FontSizeProperty = new UbiValdazaProperty(this, "fontSize", "font-size", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                FontStyleProperty = new UbiValdazaProperty(this, "fontStyle", "font-style", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                FontWeightProperty = new UbiValdazaProperty(this, "fontWeight", "font-weight", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                FontUnderlineProperty = new UbiValdazaProperty(this, "fontUnderline", "font-underline", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                OnBlurProperty = new UbiValdazaProperty(this, "onBlur", "onblur", UbiString.DefaultDomain);
                OnFocusProperty = new UbiValdazaProperty(this, "onFocus", "onfocus", UbiString.DefaultDomain);
                OnChangeProperty = new UbiValdazaProperty(this, "onChange", "onchange", UbiString.DefaultDomain);
                ReadOnlyProperty = new UbiValdazaProperty(this, "readOnly", "readonly", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                MandatoryProperty = new UbiValdazaProperty(this, "mandatory", "mandatory", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
                DefaultFocusProperty = new UbiValdazaProperty(this, "defaultFocus", "defaultFocus", UbiString.DefaultDomain, ValdazaExpressionModeEnum.MandatoryExpression);
            }

            public override bool IsAbstract { get { return true; } }
            public override bool IsEditEnabled { get { return false; } }
            public override UbiSerializableObject CreateObject(object parent)
            {
                throw new UbiException(" class");
            }
        }
    }
}

/*
 * A form input element: it keeps each tag attribute (value, binding, prompt, font settings,
 * readOnly, mandatory and so on) as parsed text, turns it into compiled expressions, and evaluates
 * it against a ProgEvalContext when rendering. Compilation runs CompileExpression over the
 * attribute fields; CompileI then settles BindingObject, either from an explicit binding attribute
 * or from an expression built from the element's Name. At render time BeginRender registers the
 * element with the session for the current form. _getValue asks the form container for the bound
 * value and falls back to the evaluated value attribute; GetReadOnly and GetMandatory combine the
 * attributes, the binding and the rendering context to give the input's state.
 */
using System;
using System.ComponentModel;

using Sage.Shared.Core;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Core;
using Valdera.Desktop.Design;

using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Serves as the shared base for concrete input tags and also implements ValdazaBindingObject;
    /// its own factory reports it as abstract and refuses to create instances.
    /// </summary>
    public class valdaza_formelement : ValdazaRenderActionElement, ValdazaBindingObject
    {
        #region variables
            /// <summary>
            /// Holds whatever Parse returned for the value attribute; CompileExpression later
            /// replaces it with the compiled form, which GetValue and _getValue then evaluate.
            /// </summary>
            object _value;
            /// <summary>
            /// Typed as UbiExpression, unlike the other fields, so the Binding setter and
            /// CompileExpression both cast; a parse or compile result of another type would make
            /// that cast throw InvalidCastException.
            /// </summary>
            UbiExpression _binding;
            object _prompt;

            object _maxLength;

            /// <summary>
            /// Font fields follow the same parse, compile and evaluate cycle and are read back as
            /// strings through their Get methods.
            /// </summary>
            object _fontFamily;
            object _fontSize;
            object _fontStyle;
            object _fontWeight;
            object _fontUnderline;

            /// <summary>
            /// These hold boolean attributes as object, so they can be literals or expressions;
            /// each is read through GetBooleanValue with its own default when absent.
            /// </summary>
            object _readOnly;
            object _mandatory;
            object _displayMandatoryStart;
            object _defaultFocus;

        #endregion

        public valdaza_formelement(Factory factory, Object parent): base(factory, parent) { }
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public new class Factory : ValdazaRenderActionElement.Factory
        {
            /// <summary>
            /// Declares each tag property with the factory, a property name, a second name (for
            /// example "maxLength" pairs with "length" and "fontFamily" with "font-family"), a
            /// domain and, for most of them, an expression mode.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp):base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                ValueProperty               = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
                // Binding is the only property declared scriptable; Size, Color, NoBinding and the
                // three event handlers pass no mode at all.
                BindingProperty             = new UbiValdazaProperty(this, "binding", "binding", UbiString.DefaultDomain, ValdazaExpressionModeEnum.scriptable);
                PromptProperty              = new UbiValdazaProperty(this, "prompt", "prompt", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);

                SizeProperty                = new UbiValdazaProperty(this, "size", "size", UbiString.DefaultDomain);
                MaxLengthProperty           = new UbiValdazaProperty(this, "maxLength", "length", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
                ColorProperty               = new UbiValdazaProperty(this, "color", "color", UbiString.DefaultDomain);
                // NoBinding uses the boolean domain, whereas readOnly, mandatory,
                // displayMandatoryStart and defaultFocus use the string domain and are only turned
                // into booleans when evaluated.
                NoBindingProperty           = new UbiValdazaProperty(this, "noBinding", "nobinding", UbiBoolean.DefaultDomain);

                FontFamilyProperty          = new UbiValdazaProperty(this, "fontFamily", "font-family", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
                FontSizeProperty            = new UbiValdazaProperty(this, "fontSize", "font-size", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
                FontStyleProperty           = new UbiValdazaProperty(this, "fontStyle", "font-style", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
                FontWeightProperty          = new UbiValdazaProperty(this, "fontWeight", "font-weight", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
                FontUnderlineProperty       = new UbiValdazaProperty(this, "fontUnderline", "font-underline", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);

                OnBlurProperty              = new UbiValdazaProperty(this, "onBlur", "onblur", UbiString.DefaultDomain);
                OnFocusProperty             = new UbiValdazaProperty(this, "onFocus", "onfocus", UbiString.DefaultDomain);
                OnChangeProperty            = new UbiValdazaProperty(this, "onChange", "onchange", UbiString.DefaultDomain);

                ReadOnlyProperty            = new UbiValdazaProperty(this, "readOnly", "readonly", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
                MandatoryProperty            = new UbiValdazaProperty(this, "mandatory", "mandatory", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
                DisplayMandatoryStartProperty = new UbiValdazaProperty(this, "displayMandatoryStart", "displayMandatoryStart", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
                DefaultFocusProperty        = new UbiValdazaProperty(this, "defaultFocus", "defaultFocus", UbiString.DefaultDomain, ValdazaExpressionModeEnum.bindable);
            }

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
            public readonly UbiValdazaProperty DisplayMandatoryStartProperty;
            public readonly UbiValdazaProperty DefaultFocusProperty;

            /// <summary>
            /// Because the factory is abstract and CreateObject throws, instances can only come
            /// from subclass factories passing their own type to the constructor.
            /// </summary>
            public override bool IsAbstract { get { return true; } }
            public override bool IsEditEnabled { get { return false; } }
            public override UbiSerializableObject CreateObject(object parent) { throw new UbiException(" class"); }
        }
        /// <summary>
        /// Hides the base class FACTORY with one registered under the "formelement" tag and the
        /// "valdaza-render" prefix.
        /// </summary>
        public static new Factory FACTORY = new Factory("valdaza_formelement", "formelement", "valdaza-render", typeof(valdaza_formelement));

        [Category("BaseParameter")]
        public string Value { 
            // Format turns the stored parsed object back into text, so getter and setter
            // round-trip through Parse and Format instead of keeping the raw string.
            get { return Format(_value); }
            set { _value = Parse(value); }
        }
        public string GetValue(ProgEvalContext evalCtx) { return GetStringValue(_value, evalCtx); }

        [Category("Scripting")]
        public string Binding { get { return Format(_binding); } set { _binding = (UbiExpression)Parse(value); } }
        public string GetBinding(ProgEvalContext evalCtx) { return GetStringValue(_binding, evalCtx); }

        [Category("BaseParameter")]
        public string Prompt { get { return Format(_prompt); } set { _prompt = Parse(value); } }
        public string GetPrompt(ProgEvalContext evalCtx) { return GetStringValue(_prompt, evalCtx); }

        [Category("Format")]
        public string Size { get; set; }
        public string GetSize() { return Size; }

        [Category("Format")]
        public string MaxLength { get { return Format(_maxLength); } set { _maxLength = Parse(value); } }
        public string GetMaxLength(ProgEvalContext evalCtx) { return GetStringValue(_maxLength, evalCtx); }

        [Category("Format")]
        public string Color { get; set; }
        public string GetColor() { return Color; }

        [Category("BaseParameter"), TypeConverter(typeof(UbiBooleanConverter))]
        public object NoBinding { get; set; }
        /// <summary>
        /// A null NoBinding counts as false; any other value is unboxed with UbiBoolean.Unbox, so
        /// it must be something that call accepts.
        /// </summary>
        public bool GetNoBinding() { return NoBinding == null ? false : UbiBoolean.Unbox(NoBinding); }

        [Category("Format")]
        public string FontFamily { get { return Format(_fontFamily); } set { _fontFamily = Parse(value); } }
        public string GetFontFamily(ProgEvalContext evalCtx) { return GetStringValue(_fontFamily, evalCtx); }

        [Category("Format")]
        public string FontSize { get { return Format(_fontSize); } set { _fontSize = Parse(value); } }
        public string GetFontSize(ProgEvalContext evalCtx) { return GetStringValue(_fontSize, evalCtx); }

        [Category("Format")]
        public string FontStyle { get { return Format(_fontStyle); } set { _fontStyle = Parse(value); } }
        public string GetFontStyle(ProgEvalContext evalCtx) { return GetStringValue(_fontStyle, evalCtx); }

        [Category("Format")]
        public string FontWeight { get { return Format(_fontWeight); } set { _fontWeight = Parse(value); } }
        public string GetFontWeight(ProgEvalContext evalCtx) { return GetStringValue(_fontWeight, evalCtx); }

        [Category("Format")]
        public string FontUnderline { get { return Format(_fontUnderline); } set { _fontUnderline = Parse(value); } }
        public string GetFontUnderline(ProgEvalContext evalCtx) { return GetStringValue(_fontUnderline, evalCtx); }

        [Category("Scripting"), Browsable(false)]
        public string OnBlur { get; set; }
        public string GetOnBlur() { return OnBlur; }

        [Category("Scripting"), Browsable(false)]
        public string OnFocus { get; set; }
        public string GetOnFocus() { return OnFocus; }

        [Category("Scripting"), Browsable(false)]
        public string OnChange { get; set; }
        public string GetOnChange() { return OnChange; }

        [Category("BaseParameter"), TypeConverter(typeof(UbiBooleanConverter))]
        public string ReadOnly { get { return Format(_readOnly); } set { _readOnly = Parse(value); } }

        [Category("BaseParameter"), TypeConverter(typeof(UbiBooleanConverter))]
        public string Mandatory { get { return Format(_mandatory); } set { _mandatory = Parse(value); } }

        [Browsable(false), TypeConverter(typeof(UbiBooleanConverter))]
        public string DisplayMandatoryStart { get { return Format(_displayMandatoryStart); } set { _displayMandatoryStart = Parse(value); } }
        /// <summary>
        /// When the attribute was never set the result is true, so the mandatory marker is shown
        /// unless the attribute explicitly evaluates to false.
        /// </summary>
        public bool GetDisplayMandatoryStart(ProgEvalContext evalCtx) { return (_displayMandatoryStart == null) ? true : GetBooleanValue(_displayMandatoryStart, evalCtx); }

        [Category("BaseParameter"), TypeConverter(typeof(UbiBooleanConverter))]
        public string DefaultFocus { get { return Format(_defaultFocus); } set { _defaultFocus = Parse(value); } }
        /// <summary>
        /// When the attribute was never set the element does not ask for focus.
        /// </summary>
        public bool GetDefaultFocus(ProgEvalContext evalCtx) { return (_defaultFocus == null) ? false : GetBooleanValue(_defaultFocus, evalCtx); }

        #region compile
            /// <summary>
            /// Runs the base compilation first, then replaces each parsed attribute with its
            /// compiled form; the "valdaza_formelement@name" key passed with each one names the
            /// attribute being compiled. Size, Color, NoBinding and the event handlers are not
            /// compiled here.
            /// </summary>
            protected override void CompileExpression(ProgCompileContext compileContext)
            {
                base.CompileExpression(compileContext);

                _value          = Compile("valdaza_formelement@value", _value, compileContext);
                _binding        = (UbiExpression)Compile("valdaza_formelement@binding", _binding, compileContext);
                _prompt         = Compile("valdaza_formelement@prompt", _prompt, compileContext);
                _maxLength      = Compile("valdaza_formelement@maxLength", _maxLength, compileContext);

                _fontFamily     = Compile("valdaza_formelement@fontFamily", _fontFamily, compileContext);
                _fontSize       = Compile("valdaza_formelement@fontSize", _fontSize, compileContext);
                _fontStyle      = Compile("valdaza_formelement@fontStyle", _fontStyle, compileContext);
                _fontWeight     = Compile("valdaza_formelement@fontWeight", _fontWeight, compileContext);
                _fontUnderline  = Compile("valdaza_formelement@fontUnderline", _fontUnderline, compileContext);

                _readOnly       = Compile("valdaza_formelement@readOnly", _readOnly, compileContext);
                _mandatory      = Compile("valdaza_formelement@mandatory", _mandatory, compileContext);
                _displayMandatoryStart = Compile("valdaza_formelement@displayMandatoryStart", _displayMandatoryStart, compileContext);
                _defaultFocus   = Compile("valdaza_formelement@defaultFocus", _defaultFocus, compileContext);
            }
            /// <summary>
            /// Because of the &amp;&amp; chain, the first false result (base first, then each field
            /// in order) stops the operation from reaching the remaining expressions, and the
            /// method returns false; the leading true changes nothing.
            /// </summary>
            public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
            {
            return
                true &&
                base.PropagateOperationToExpression(operation, parameter) &&
                operation.ApplyTo(GetExpression(_value), parameter) &&
                operation.ApplyTo(GetExpression(_binding), parameter) &&
                operation.ApplyTo(GetExpression(_prompt), parameter) &&
                operation.ApplyTo(GetExpression(_maxLength), parameter) &&

                operation.ApplyTo(GetExpression(_fontFamily), parameter) &&
                operation.ApplyTo(GetExpression(_fontSize), parameter) &&
                operation.ApplyTo(GetExpression(_fontStyle), parameter) &&
                operation.ApplyTo(GetExpression(_fontWeight), parameter) &&
                operation.ApplyTo(GetExpression(_fontUnderline), parameter) &&

                operation.ApplyTo(GetExpression(_readOnly), parameter) &&
                operation.ApplyTo(GetExpression(_mandatory), parameter) &&
                operation.ApplyTo(GetExpression(_displayMandatoryStart), parameter) &&
                operation.ApplyTo(GetExpression(_defaultFocus), parameter);
            }

            /// <summary>
            /// Written only by CompileI and cleared there when binding is switched off, so reading
            /// it before CompileI has run gives null.
            /// </summary>
            public object BindingObject { get; private set; }
            /// <summary>
            /// Returns null when BindingObject is null; otherwise the cast assumes CompileI stored
            /// an UbiExpression.
            /// </summary>
            public UbiExpression BindingExpression { get { return (UbiExpression)BindingObject; } }
            /// <summary>
            /// After the base call, binding is dropped whenever the compile context ignores binding
            /// or NoBinding is true. Otherwise a binding is chosen only when none is set yet: the
            /// explicit binding attribute wins, and failing that an expression is built from the
            /// element's Name.
            /// </summary>
            public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
            {
                base.CompileI(compileContext, ignoreChild);
                if (compileContext.IgnoreBinding || GetNoBinding())
                {
                    BindingObject = null;
                    return;
                }
                // A BindingObject already set by an earlier CompileI call is kept as it is, unless
                // the reset branch above cleared it.
                if (BindingObject == null)
                {
                    // -- binding set in the definition
                    if (_binding != null)
                    {
                        BindingObject = _binding;
                        return;
                    }

                    string nameOfTag = Name;
                    // A "=" is prepended only when Name has none, for example "customer" becomes
                    // "=customer" while a name that already contains "=" is used unchanged.
                    if (nameOfTag.IndexOf("=") < 0)
                        nameOfTag = "=" + nameOfTag;
                    try
                    {
                        // Parse is assigned before Compile runs, so if Compile throws in design
                        // mode the exception is swallowed and BindingObject keeps the parsed but
                        // uncompiled object.
                        BindingObject = Parse(nameOfTag);
                        BindingObject = (UbiExpression)Compile("valdaza_formelement@binding", BindingObject, compileContext);
                    }
                    catch (Exception e)
                    {
                        // Outside design mode a failure is wrapped in an UbiException that
                        // includes the text that was tried; in design mode compilation continues.
                        if (!ValdazaServer.IsDesignModeS) throw new UbiException(e,"can't compile binding for : " + nameOfTag);
                    }
                }
            }

            /// <summary>   Initializes the form input context. </summary>
            /// <param name="ctx"></param>
            /// <param name="supportMandatory">     true to support mandatory. </param>
            public void InitFormInputContext(RenderingContext ctx, bool supportMandatory)
            {
                var evalCtx = ctx.EvalContext;
                // Passes the binding, the element's name or id and its evaluated read-only state;
                // this overload also forwards whether mandatory handling is wanted.
                ctx.InitFormInputContext(BindingExpression, GetNameOrId(evalCtx), GetReadOnly(evalCtx), supportMandatory);
            }
            public void InitFormInputContext(RenderingContext ctx)
            {
                var evalCtx = ctx.EvalContext;
                ctx.InitFormInputContext(BindingExpression, GetNameOrId(evalCtx), GetReadOnly(evalCtx));
            }
            /// <summary>   Gets the binding domain. </summary>
            public UbiDomain BindingDomain
            {
            get
            {
                UbiExpression expr = BindingExpression;
                // In design mode a raw expression has no usable domain, so callers get null and
                // skip domain formatting.
                if ((expr is UbiRawExpression) && ValdazaServer.IsDesignModeS) return null;
                if (expr != null) return expr.Domain;
                return null;
            }
            }
            public bool IsRightAligned
            {
            get
            {
                    UbiDomain domain = BindingDomain;
                    // Inputs bound to a domain with a numeric edit format are right aligned; with
                    // no binding or no domain the answer is false.
                    return domain != null ? domain.IsEditFormatNumeric : false;
                }
            }
        #endregion

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
        {
            // Registers this element under its name or id for the current form before the base
            // render, and only when a form exists.
            if (ctx.Form != null)
                ctx.Session.AddMaping(ctx.Form, GetNameOrId(ctx.EvalContext), this);
            return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
        }
        #region value management
            /// <summary>
            /// The value attribute is evaluated first as the default. With both a form container
            /// and a binding, the container's value for this name or id wins and the default is
            /// used only when that value is null. An empty string from the container is not null,
            /// so it is kept; with no container or binding the default is returned.
            /// </summary>
            object _getValue(RenderingContext ctx)
            {
                object value = null;
                BaseFormContainer formContainer = ctx.BaseFormContainer;
                object defaultValue = GetValue(_value, ctx.EvalContext);
                var bindingOb = BindingObject;
                if ((formContainer != null) && (bindingOb != null))
                {
                    value = formContainer.GetValue(GetNameOrId(ctx.EvalContext), bindingOb);
                    if ((value == null) && (defaultValue != null)) value = defaultValue;
                }
                else
                    value = defaultValue;
                return value;
            }
            /// <summary>
            /// Gives the value without any string conversion or domain formatting.
            /// </summary>
            public object GetEditRawValue(RenderingContext ctx)
            {
                return _getValue(ctx);
            }
            public string GetEditValue(RenderingContext ctx)
            {
                var value = _getValue(ctx);
                // An empty string is treated as null, so it falls through to the domain's
                // EditFormat (or to null); any non-empty string is returned as is without
                // formatting.
                if (value is string && ((string)value).Length==0) value = null;
                if (value is string) return (string)value;
                UbiDomain domain = BindingDomain;
                if (domain != null) return domain.EditFormat(value);
                return value != null ? value.ToString() : null;
            }
            public string GetEditValue(RenderingContext ctx, bool rounding)
            {
                var value = _getValue(ctx);
                if (value is string && ((string)value).Length == 0) value = null;
                if (value is string) return (string)value;
                // Unlike the other overload, a null value returns null here before the domain is
                // consulted.
                if (value == null) return null;

                var domain = BindingDomain;

                // Rounding to zero decimals applies only to the single and double domains, so with
                // rounding on a double value of 3.4 is formatted as 3; other numeric domains are
                // formatted unchanged.
                if (rounding && domain != null && domain.Equals(UbiReal.SingleDomain))
                    value = UbiSingle.Box(UbiSingle.Round(UbiSingle.Unbox(value), 0));

                if (rounding && domain != null && domain.Equals(UbiDouble.DefaultDomain))
                    value = UbiDouble.Box(UbiDouble.Round(UbiDouble.Unbox(value), 0));

                if (domain != null) return domain.EditFormat(value);
                return value != null ? value.ToString() : null;
            }
            public string GetStringValue(RenderingContext ctx)
            {
                var value = _getValue(ctx);
                // Uses plain ToString with no domain formatting, so a bound number may be shown
                // differently from GetEditValue.
                return value != null ? value.ToString() : null;
            }
            public bool GetBooleanValue(RenderingContext ctx)
            {
                // A value that cannot be read as a boolean, or is absent, defaults to false.
                return GetBooleanValue(_getValue(ctx), ctx.EvalContext, false);
            }
        #endregion
        #region readOnly / mandatory
            /// <summary>
            /// The checks run in a fixed order: an explicit readOnly true wins; otherwise noBinding
            /// true makes the input editable; with no binding it is read-only; then the form
            /// container may refuse the formula; last, a binding that is not assignable makes it
            /// read-only.
            /// </summary>
            public static bool GetReadOnly(ProgEvalContext evalCtx, object readOnly, UbiExpression binding, object noBinding)
            {
            if( GetBooleanValue(readOnly, evalCtx, false)) return true;

            if (GetBooleanValue(noBinding, evalCtx, false)) return false;

                if (binding == null) return true;

                // Without a rendering context the form container check is skipped and only
                // assignability decides.
                RenderingContext ctx = evalCtx.RenderingContext;
                if (ctx != null)
                {
                    UbiPropertyContainer fc = ctx.FormContainer;
                    string formula = binding.ExpressionFormula;
                    if ((fc != null) && !fc.IsPropertyEditable(formula))
                        return true;
                }

                // -- Either no binding or not assignable
                    return (binding == null || !binding.IsAssignable);
                }
            /// <summary>
            /// Supplies this element's readOnly attribute, its compiled binding and the raw
            /// NoBinding object to the static rule.
            /// </summary>
            public bool GetReadOnly(ProgEvalContext evalCtx) { return GetReadOnly(evalCtx, _readOnly, BindingExpression, NoBinding); }
            /// <summary>
            /// An input with no binding is never mandatory. Otherwise an explicit true wins, and if
            /// the attribute is false or absent the rendering context's IsMandatory decides; so
            /// mandatory set to false cannot override a context that marks fields as mandatory.
            /// </summary>
            public static bool GetMandatory(ProgEvalContext evalCtx, object mandatory, UbiExpression binding)
            {
                if (binding == null) return false;
                bool ret = GetBooleanValue(mandatory, evalCtx, false);
                var ctx = evalCtx.RenderingContext;
                if (ret == false && ctx != null) ret = ctx.IsMandatory;
                return ret;
            }
            public bool GetMandatory(ProgEvalContext evalCtx) { return GetMandatory(evalCtx, _mandatory, BindingExpression); }

        #endregion

        /// <summary>
        /// Another name for GetMaxLength that returns the evaluated maxLength attribute.
        /// </summary>
        public string GetLength(ProgEvalContext ctx)
        {
            return GetMaxLength(ctx);
        }
    }
}

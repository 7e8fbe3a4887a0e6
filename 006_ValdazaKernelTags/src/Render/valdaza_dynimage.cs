/*
 * Defines the "dynimage" render tag, which holds an image key, prompt, alt text, font formatting
 * and fallback settings for an image. Most settings follow one pattern: the string setter stores
 * the result of ValdazaElement.Parse, the getter turns that stored value back into text with
 * Format, and a GetX(evalCtx) method evaluates it to a string for a given evaluation context.
 * Border, ResizeMode, MissMode, DefImg, NoSubState and ImageType are plain auto-properties
 * instead, and their GetX methods substitute a fixed default when the value is null. The nested
 * Factory creates one descriptor per setting and builds instances. CompileExpression replaces each
 * parsed field with its compiled form, and PropagateOperationToExpression passes an operation to
 * each of those same expressions.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Valdera.Desktop;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;

namespace Valdaza.Kernel.Tags.Render
{
    // ------------------------------------------------------------------
    public sealed class valdaza_dynimage: ValdazaRenderActionElement
    {
        /// <summary>
        /// Holds the parsed form of the image-key text rather than the raw string;
        /// CompileExpression later overwrites it with the compiled form, so the same field holds
        /// whichever of the two was stored last.
        /// </summary>
        private object _imageKey;
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string ImageKey
        {
          // Parsing happens on every assignment, so setting the same text twice replaces the
          // earlier parsed value with a fresh one.
          set { _imageKey = ValdazaElement.Parse(value); }
          // Rebuilds the text from the stored parsed or compiled value instead of returning the
          // exact string last assigned.
          get { return Format(_imageKey); }
        }
        // ------------------------------------------------------------------
        public string GetImageKey(ProgEvalContext evalCtx)
        {
          // Evaluation happens on each call against the supplied context, so the result can change
          // from one evaluation context to the next.
          return ValdazaElement.GetStringValue(_imageKey, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _prompt;
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string Prompt
        {
          set { _prompt = ValdazaElement.Parse(value); }
          get { return Format(_prompt); }
        }
        // ------------------------------------------------------------------
        public string GetPrompt(ProgEvalContext evalCtx)
        {
          return ValdazaElement.GetStringValue(_prompt, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _alt;
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string Alt
        {
          set { _alt = ValdazaElement.Parse(value); }
          get { return Format(_alt); }
        }
        // ------------------------------------------------------------------
        public string GetAlt(ProgEvalContext evalCtx)
        {
          return ValdazaElement.GetStringValue(_alt, evalCtx);
        }
        // ------------------------------------------------------------------
        [Category("Format")]
        public string Border { set; get; }
        // ------------------------------------------------------------------
        public string GetBorder()
        {
          // Only null is replaced: an unset Border gives "0", while an empty string that was set
          // explicitly is returned as an empty string.
          return Border == null ? "0" : Border;
        }
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string ResizeMode {set; get; }
        // ------------------------------------------------------------------
        public string GetResizeMode()
        {
          // An unset ResizeMode falls back to "key"; any other value, including an empty string,
          // is returned unchanged.
          return ResizeMode == null ? "key" : ResizeMode;
        }
        // ------------------------------------------------------------------
        private object _fontFamily;
        // ------------------------------------------------------------------
        [Category("Format")]
        public string FontFamily
        {
          set { _fontFamily = ValdazaElement.Parse(value); }
          get { return Format(_fontFamily); }
        }
        // ------------------------------------------------------------------
        public string GetFontFamily(ProgEvalContext evalCtx)
        {
          return ValdazaElement.GetStringValue(_fontFamily, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _fontSize;
        // ------------------------------------------------------------------
        [Category("Format")]
        public string FontSize
        {
          set { _fontSize = ValdazaElement.Parse(value); }
          get { return Format(_fontSize); }
        }
        // ------------------------------------------------------------------
        public string GetFontSize(ProgEvalContext evalCtx)
        {
          return ValdazaElement.GetStringValue(_fontSize, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _fontStyle;
        // ------------------------------------------------------------------
        [Category("Format")]
        public string FontStyle
        {
          set { _fontStyle = ValdazaElement.Parse(value); }
          get { return Format(_fontStyle); }
        }
        // ------------------------------------------------------------------
        public string GetFontStyle(ProgEvalContext evalCtx)
        {
          return ValdazaElement.GetStringValue(_fontStyle, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _fontWeight;
        // ------------------------------------------------------------------
        [Category("Format")]
        public string FontWeight
        {
          set { _fontWeight = ValdazaElement.Parse(value); }
          get { return Format(_fontWeight); }
        }
        // ------------------------------------------------------------------
        public string GetFontWeight(ProgEvalContext evalCtx)
        {
          return ValdazaElement.GetStringValue(_fontWeight, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _fontUnderline;
        // ------------------------------------------------------------------
        [Category("Format")]
        public string FontUnderline
        {
          set { _fontUnderline = ValdazaElement.Parse(value); }
          get { return Format(_fontUnderline); }
        }
        // ------------------------------------------------------------------
        public string GetFontUnderline(ProgEvalContext evalCtx)
        {
          return ValdazaElement.GetStringValue(_fontUnderline, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _fontColor;
        // ------------------------------------------------------------------
        [Category("Format")]
        public string FontColor
        {
          set { _fontColor = ValdazaElement.Parse(value); }
          get { return Format(_fontColor); }
        }
        // ------------------------------------------------------------------
        public string GetFontColor(ProgEvalContext evalCtx)
        {
          return ValdazaElement.GetStringValue(_fontColor, evalCtx);
        }
        // ------------------------------------------------------------------
        private object _fontColorButtonOver;
        // ------------------------------------------------------------------
        [Category("Format")]
        public string FontColorButtonOver
        {
          set { _fontColorButtonOver = ValdazaElement.Parse(value); }
          get { return Format(_fontColorButtonOver); }
        }
        // ------------------------------------------------------------------
        public string GetFontColorButtonOver(ProgEvalContext evalCtx)
        {
          return ValdazaElement.GetStringValue(_fontColorButtonOver, evalCtx);
        }
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string MissMode
        {
          set; get;
        }
        // ------------------------------------------------------------------
        public string GetMissMode()
        {
          // An unset MissMode falls back to "empty"; only a null value triggers that default.
          return MissMode == null ? "empty" : MissMode;
        }
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        public string DefImg
        {
          set;get;
        }
        // ------------------------------------------------------------------
        public string GetDefImg()
        {
          // Unlike the other getters there is no default, so an unset DefImg comes back as null.
          return DefImg;
        }
        // ------------------------------------------------------------------
        [Category("BaseParameter")]
        [Browsable(false)]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public object NoSubState
        {
          set;get;
        }
        // ------------------------------------------------------------------
        public bool GetNoSubState()
        {
          // NoSubState is typed as object so the property grid's boolean converter can store its
          // value; null counts as false and anything else is unboxed through UbiBoolean.
          return NoSubState == null ? false : UbiBoolean.Unbox(NoSubState);
        }
        // ------------------------------------------------------------------
        [Browsable(false)]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public ValdazaImageTypeEnum? ImageType
        {
          set;get;
        }
        // ------------------------------------------------------------------
        public ValdazaImageTypeEnum? GetImageType()
        {
          // The return type stays nullable, but because null is mapped to User this method never
          // returns null.
          return ImageType == null ? ValdazaImageTypeEnum.User : ImageType;
        }
        // ------------------------------------------------------------------
        private object _mark;
        // ------------------------------------------------------------------
        [Browsable(false)]
        public string Mark
        {
          set { _mark = ValdazaElement.Parse(value); }
          get { return Format(_mark); }
        }
        // ------------------------------------------------------------------
        public double GetMark(ProgEvalContext evalCtx)
        {
          // The null test is on the stored field, so a mark that was never set yields -1.0 without
          // evaluating anything; otherwise the expression is evaluated to a double. For example, a
          // mark set to "3" and evaluated in a context gives 3.0.
          return _mark == null ? -1.0 : ValdazaElement.GetDoubleValue(_mark, evalCtx);
        }
        // ------------------------------------------------------------------
        public static Factory FACTORY = new Factory("valdaza_dynimage", "dynimage", "valdaza-render", typeof(valdaza_dynimage));
        // ------------------------------------------------------------------
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public new class Factory: ValdazaRenderActionElement.Factory
        {
          /// <summary>
          /// One descriptor per setting of the tag, seventeen in all, each created once in the
          /// factory constructor and linked to the factory through the this argument.
          /// </summary>
          public readonly UbiValdazaProperty ImageKeyProperty;
          public readonly UbiValdazaProperty PromptProperty;
          public readonly UbiValdazaProperty AltProperty;
          public readonly UbiValdazaProperty BorderProperty;
          public readonly UbiValdazaProperty ResizeModeProperty;
          public readonly UbiValdazaProperty FontFamilyProperty;
          public readonly UbiValdazaProperty FontSizeProperty;
          public readonly UbiValdazaProperty FontStyleProperty;
          public readonly UbiValdazaProperty FontWeightProperty;
          public readonly UbiValdazaProperty FontUnderlineProperty;
          public readonly UbiValdazaProperty FontColorProperty;
          public readonly UbiValdazaProperty FontColorButtonOverProperty;
          public readonly UbiValdazaProperty MissModeProperty;
          public readonly UbiValdazaProperty DefImgProperty;
          public readonly UbiValdazaProperty NoSubStateProperty;
          public readonly UbiValdazaProperty ImageTypeProperty;
          public readonly UbiValdazaProperty MarkProperty;

          // ------------------------------------------------------------------
          public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) :
            base(name, valdazaTagName, valdazaTagPrefix, tp)
          {
            // Each descriptor receives an internal name and the attribute name used in the tag;
            // only the settings built with ValdazaExpressionModeEnum.Text are the ones this class
            // parses and later compiles.
            ImageKeyProperty = new UbiValdazaProperty(this, "imageKey", "image-key", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            PromptProperty = new UbiValdazaProperty(this, "prompt", "prompt", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            AltProperty = new UbiValdazaProperty(this, "alt", "alt", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            // Border, ResizeMode, MissMode and DefImg get descriptors without the Text expression
            // mode, which matches their storage as plain strings that CompileExpression never
            // touches.
            BorderProperty = new UbiValdazaProperty(this, "border", "border", UbiString.DefaultDomain);
            ResizeModeProperty = new UbiValdazaProperty(this, "resizeMode", "resizemode", UbiString.DefaultDomain);            
            FontFamilyProperty = new UbiValdazaProperty(this, "fontFamily", "font-family", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            FontSizeProperty = new UbiValdazaProperty(this, "fontSize", "font-size", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            FontStyleProperty = new UbiValdazaProperty(this, "fontStyle", "font-style", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            FontWeightProperty = new UbiValdazaProperty(this, "fontWeight", "font-weight", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            FontUnderlineProperty = new UbiValdazaProperty(this, "fontUnderline", "font-underline", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            // The attribute names differ from the property names here: fontColor is written as
            // "color" and fontColorButtonOver as "hoverColor".
            FontColorProperty = new UbiValdazaProperty(this, "fontColor", "color", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            FontColorButtonOverProperty = new UbiValdazaProperty(this, "fontColorButtonOver", "hoverColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
            MissModeProperty = new UbiValdazaProperty(this, "missMode", "missMode", UbiString.DefaultDomain);
            DefImgProperty = new UbiValdazaProperty(this, "defImg", "defimg", UbiString.DefaultDomain);
            NoSubStateProperty = new UbiValdazaProperty(this, "noSubState", "noSubState", UbiBoolean.DefaultDomain);
            // Unlike the other descriptors, the domain for imageType is built from the
            // ValdazaImageTypeEnum type rather than taken from a shared string or boolean domain.
            ImageTypeProperty = new UbiValdazaProperty(this, "imageType", "imageType", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaImageTypeEnum),true));
            MarkProperty = new UbiValdazaProperty(this, "mark", "mark", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Text);
          }
          // ------------------------------------------------------------------
          override public UbiSerializableObject CreateObject(object parent)
          {
            // The public constructor passes the static FACTORY to the base, not this factory
            // instance, so every created element is tied to FACTORY even if a second Factory
            // object were built.
            return new valdaza_dynimage(parent);
          }
          // ------------------------------------------------------------------
          override public bool IsEditEnabled { get { return true; } }
          // ------------------------------------------------------------------
          override public bool IsAbstract { get { return false; } }
          // ------------------------------------------------------------------
        }
        // ------------------------------------------------------------------
        public valdaza_dynimage(object parent) : base(FACTORY, parent)
        {
        }
        // ------------------------------------------------------------------
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
          // The base compiles its own expressions first; then each parsed field is replaced by its
          // compiled form, and the "valdaza_dynimage@name" label passed with it identifies which
          // attribute the expression came from.
          base.CompileExpression (compileContext);
          _imageKey = ValdazaElement.Compile("valdaza_dynimage@imageKey", _imageKey, compileContext);
          _prompt = ValdazaElement.Compile("valdaza_dynimage@prompt", _prompt, compileContext);
          _alt = ValdazaElement.Compile("valdaza_dynimage@alt", _alt, compileContext);
          _fontFamily = ValdazaElement.Compile("valdaza_dynimage@fontFamily", _fontFamily, compileContext);
          _fontSize = ValdazaElement.Compile("valdaza_dynimage@fontSize", _fontSize, compileContext);
          _fontStyle = ValdazaElement.Compile("valdaza_dynimage@fontStyle", _fontStyle, compileContext);
          _fontWeight = ValdazaElement.Compile("valdaza_dynimage@fontWeight", _fontWeight, compileContext);
          _fontUnderline = ValdazaElement.Compile("valdaza_dynimage@fontUnderline", _fontUnderline, compileContext);
          _fontColor = ValdazaElement.Compile("valdaza_dynimage@fontColor", _fontColor, compileContext);
          _fontColorButtonOver = ValdazaElement.Compile("valdaza_dynimage@fontColorButtonOver", _fontColorButtonOver, compileContext);
          // The plain-string settings are not in this list, so Border, ResizeMode, MissMode and
          // DefImg stay as the strings that were set.
          _mark = ValdazaElement.Compile("valdaza_dynimage@mark", _mark, compileContext);
        }
        // ------------------------------------------------------------------
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
          // The && chain short-circuits: the base runs first, and once any step returns false, the
          // remaining expressions are skipped and false is returned.
          bool result = true;
          result = result && base.PropagateOperationToExpression (operation, parameter);
          // The fields passed here are the same eleven that CompileExpression compiles, so both
          // methods cover the same set of expressions.
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_imageKey), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_prompt), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_alt), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_fontFamily), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_fontSize), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_fontStyle), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_fontWeight), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_fontUnderline), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_fontColor), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_fontColorButtonOver), parameter);
          result = result && operation.ApplyTo(ValdazaElement.GetExpression(_mark), parameter);
          return result;
        }
        // ------------------------------------------------------------------
        public string GetDefaultImage(ProgEvalContext ctx)
        {
          // DefImg is never parsed or compiled, so the raw string is handed to GetStringValue for
          // evaluation, whereas GetDefImg returns that same string without evaluating it.
          return (string)ValdazaElement.GetStringValue(DefImg, ctx);
        }
        // -----------------------------------------------------------------
        public override string GetDefaultAjaxTarget(ProgEvalContext evalCtx)
        {
          // The context is ignored and "section" is returned for every call.
          return "section";
        }
    }
}

/*
 * Defines the cell tag of a list, whose factory declares six properties. Prompt, value and noWrap
 * are kept as objects: their setters parse text, CompileExpression replaces each with the result
 * of Compile, and the Get methods that take a ProgEvalContext evaluate them at run time, so
 * compilation comes before evaluation. ColSpan, rowSpan and exactWidth are stored as given and
 * read back without parsing, compiling or evaluation. Operations sent through
 * PropagateOperationToExpression reach the base element first and then the three expression
 * fields.
 */
using System.ComponentModel;

using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Render;

using Valdaza.Kernel.Tags.Render;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Desktop.Design;


namespace Valdaza.Kernel.Tags.List
{
    public sealed class ValdazaCell : ValdazaRenderChainedElement
    {
        /// <summary>
        /// Shared descriptor for every cell: the constructor passes it to the base class, and
        /// ListTagsPackage.Init registers it under "valdaza-list:cell".
        /// </summary>
        public static ValdazaCell.Factory FACTORY = new ValdazaCell.Factory("ValdazaCell", "cell", "valdaza-list", typeof(ValdazaCell));

        public class Factory : ValdazaRenderChainedElement.Factory
        {
            public readonly UbiValdazaProperty PromptProperty;
            public readonly UbiValdazaProperty ValueProperty;
            public readonly UbiValdazaProperty ColSpanProperty;
            public readonly UbiValdazaProperty NoWrapProperty;
            public readonly UbiValdazaProperty ExactWidthProperty;
            public readonly UbiValdazaProperty RowSpanProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // Prompt, value and noWrap accept value or function expression modes; the other
                // three properties are declared without a mode argument, and their backing members
                // are never compiled.
                PromptProperty = new UbiValdazaProperty(this, "prompt", "prompt", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.value | Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.function);
                ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.value | Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.function);
                ColSpanProperty = new UbiValdazaProperty(this, "colSpan", "colspan", UbiString.DefaultDomain);
                NoWrapProperty = new UbiValdazaProperty(this, "noWrap", "nowrap", UbiString.DefaultDomain, Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.value | Valdaza.Kernel.Core.CoreEnums.ValdazaExpressionModeEnum.function);
                ExactWidthProperty = new UbiValdazaProperty(this, "exactWidth", "exactwidth", UbiBoolean.DefaultDomain);
                RowSpanProperty = new UbiValdazaProperty(this, "rowSpan", "rowspan", UbiString.DefaultDomain);
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaCell(parent);
            }

            public override bool IsEditEnabled
            {
                get { return true; }
            }

            public override bool IsAbstract
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Each holds the result of Parse and, after CompileExpression, the result of Compile;
        /// Format turns it back into text for the designer properties.
        /// </summary>
        private object _prompt;
        private object _value;
        private object _noWrap;

        /// <summary>
        /// True only for list-base or combobox elements; a null elm fails both type tests and
        /// yields false.
        /// </summary>
        public bool IsOkForStyleMapping(ValdazaElement elm)
        {
            return ((elm is valdaza_listBase) || (elm is valdaza_combobox));
        }

        public override string ResourceType
        {
            get { return ValdazaResourceStrings.LIST_RESOURCE; }
        }

        public override bool isIgnoreChildAtDesignTime()
        {
            return false;
        }

        public ValdazaCell(object parent)
            : base(FACTORY, parent)
        { }

        #region Accessors      
        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public string Prompt
        {
            get { return Format(_prompt); }
            set { _prompt = Parse(value); }
        }

        public string GetPrompt(ProgEvalContext evalCtx)
        {
            return GetStringValue(_prompt, evalCtx);
        }

        [Category("BaseParameter")]
        public string Value
        {
            get { return Format(_value); }
            set { _value = Parse(value); }
        }

        public string GetValue(ProgEvalContext evalCtx)
        {
            return GetStringValue(_value, evalCtx);
        }

        /// <summary>
        /// Kept as raw text: GetColSpan returns it unchanged, so an expression written here is not
        /// evaluated.
        /// </summary>
        [Category("BaseParameter")]
        public string ColSpan { get; set; }

        public string GetColSpan()
        {
            return this.ColSpan;
        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string NoWrap
        {
            get { return Format(_noWrap); }
            set { _noWrap = Parse(value); }
        }

        /// <summary>
        /// An unset noWrap counts as true, so a cell does not wrap unless the attribute is given
        /// and evaluates to false.
        /// </summary>
        public bool GetNoWrap(ProgEvalContext evalCtx)
        {
            if (_noWrap == null)
                return true;
            return GetBooleanValue(_noWrap, evalCtx);
        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public object ExactWidth { get; set; }

        /// <summary>
        /// Unlike noWrap, an unset exactWidth counts as false; a set value is unboxed directly,
        /// with no expression evaluation.
        /// </summary>
        public bool GetExactWidth()
        {
            if (ExactWidth == null)
                return false;
            return UbiBoolean.Unbox(ExactWidth);
        }

        [Category("BaseParameter")]
        public string RowSpan { get; set; }

        public string GetRowSpan()
        {
            return this.RowSpan;
        }

        #endregion

        #region Compilation

        /// <summary>
        /// The base element compiles first; each Compile call gets a label naming the element and
        /// attribute, and colSpan, rowSpan and exactWidth are left uncompiled.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
            _prompt = Compile("ValdazaCell@prompt", _prompt, compileContext);
            _value = Compile("ValdazaCell@value", _value, compileContext);
            _noWrap = Compile("ValdazaCell@noWrap", _noWrap, compileContext);
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits: if the base or an earlier expression returns false,
        /// later expressions are not visited and the result is false; for example a false from
        /// prompt means value and noWrap are skipped.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation,
                                                            UbiOperationParameter parameter)
        {
            return (base.PropagateOperationToExpression(operation, parameter) &&
                    operation.ApplyTo(GetExpression(_prompt), parameter) &&
                    operation.ApplyTo(GetExpression(_value), parameter) &&
                    operation.ApplyTo(GetExpression(_noWrap), parameter));
        }

        #endregion

        /// <summary>
        /// Returns the evaluated object as it is, while GetPrompt converts it to a string.
        /// </summary>
        public object GetPromptValue(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetValue(_prompt, evalCtx);
        }

        /// <summary>
        /// A compiled expression reports its own domain; a literal or null prompt falls back to the
        /// default string domain.
        /// </summary>
        public UbiDomain GetPromptDomain()
        {
            if (_prompt is UbiExpression)
            {
                if (_prompt != null)
                    return (((UbiExpression)(_prompt)).Domain);
            }
            return UbiString.DefaultDomain;
        }

        public object GetValueObject(ProgEvalContext evalCtx)
        {
            return ValdazaElement.GetValue(_value, evalCtx);
        }

        /// <summary>
        /// Same rule as GetPromptDomain, applied to the value field.
        /// </summary>
        public UbiDomain GetValueDomain()
        {
            if (_value is UbiExpression)
            {
                if (_value != null)
                    return (((UbiExpression)(_value)).Domain);
            }
            return UbiString.DefaultDomain;
        }

        public override bool DirectRefresh()
        {
            return true;
        }

        /// <summary>
        /// Ajax updates of a cell target "section" whatever the evaluation context holds.
        /// </summary>
        public override string GetDefaultAjaxTarget(ProgEvalContext evalCtx)
        {
            return "section";
        }
    }
}

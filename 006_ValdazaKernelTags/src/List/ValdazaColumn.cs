/*
 * Describes one column of a list tag. Its Factory registers the accepted attributes, and the
 * column keeps six of them as parsed objects behind string properties. Each setter parses, each
 * getter formats back to text, CompileExpression replaces the stored object with its compiled
 * form, and the Get methods that take a ProgEvalContext evaluate whatever is stored at that
 * moment. Sort, IsDefaultSort, NoWrap and NoWrapHeader are neither parsed nor compiled, and their
 * getters read a missing value as false or as the raw string.
 */
using System.ComponentModel;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Resource;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Tags.Render;

namespace Valdaza.Kernel.Tags.List {
    /// <summary>
    /// Column tag of a list, valdaza-list:column. Heading, colspan, action heading, footer, value and
    /// prompt hold parsed expressions that are compiled once and evaluated per request. Sort,
    /// default sort and the nowrap flags hold plain values.
    /// </summary>
    public sealed class ValdazaColumn : ValdazaRenderChainedElement {

        /// <summary>
        /// Registers this class for the column tag under the valdaza-list prefix. The Factory
        /// constructor below builds its property descriptors.
        /// </summary>
        public static ValdazaColumn.Factory FACTORY = new ValdazaColumn.Factory("ValdazaColumn", "column", "valdaza-list", typeof (ValdazaColumn));

        /// <summary>
        /// Declares each attribute the tag accepts with its value domain, and gives some of them
        /// the ValdazaExpressionModeEnum.BOTH mode.
        /// </summary>
        public new class Factory : ValdazaRenderChainedElement.Factory {

            public readonly UbiValdazaProperty HeadingProperty;

            public readonly UbiValdazaProperty HeadingColspanProperty;

            public readonly UbiValdazaProperty HeadingVisibleCol;

            public readonly UbiValdazaProperty ActionHeadingProperty;

            public readonly UbiValdazaProperty FooterProperty;

            public readonly UbiValdazaProperty ValueProperty;

            public readonly UbiValdazaProperty PromptProperty;

            public readonly UbiValdazaProperty SortProperty;

            public readonly UbiValdazaProperty IsDefaultSortProperty;

            public readonly UbiValdazaProperty NoWrapProperty;

            public readonly UbiValdazaProperty NoWrapHeaderProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp) {
                // The second argument is the property name and the third is the tag attribute
                // name. They match except for noWrap and noWrapHeader, whose attributes are
                // spelled nowrap and nowrapHeader.
                this.HeadingProperty = new UbiValdazaProperty(this, "heading", "heading", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                this.HeadingColspanProperty = new UbiValdazaProperty(this, "headingColspan", "headingColspan", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                this.HeadingVisibleCol = new UbiValdazaProperty(this, "headingVisibleCol", "headingVisibleCol", UbiBoolean.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                
                this.ActionHeadingProperty = new UbiValdazaProperty(this, "actionHeading", "actionHeading", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                this.FooterProperty = new UbiValdazaProperty(this, "footer", "footer", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                this.ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                this.PromptProperty = new UbiValdazaProperty(this, "prompt", "prompt", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                // Sort, isDefaultSort, noWrap and noWrapHeader are registered without an
                // expression mode, which matches their being stored as plain values that are never
                // compiled.
                this.SortProperty = new UbiValdazaProperty(this, "sort", "sort", UbiString.DefaultDomain);
                this.IsDefaultSortProperty = new UbiValdazaProperty(this, "isDefaultSort", "isDefaultSort", UbiBoolean.DefaultDomain);
                this.NoWrapProperty = new UbiValdazaProperty(this, "noWrap", "nowrap", UbiBoolean.DefaultDomain);
                this.NoWrapHeaderProperty = new UbiValdazaProperty(this, "noWrapHeader", "nowrapHeader", UbiBoolean.DefaultDomain);
            }

            /// <summary>
            /// Builds a new column for the given parent whenever the framework asks this factory
            /// for an instance.
            /// </summary>
            public override UbiSerializableObject CreateObject(object parent) {
                return new ValdazaColumn(parent);
            }

            public override bool IsEditEnabled {
                get {
                    return true;
                }
            }

            public override bool IsAbstract {
                get {
                    return false;
                }
            }
        }

        /// <summary>
        /// Each of these six fields first holds what ValdazaElement.Parse returned, and after
        /// CompileExpression holds what ValdazaElement.Compile returned.
        /// </summary>
        private object _heading;

        private object _headingColspan;

        private object _actionHeading;

        private object _footer;

        private object _value;

        private object _prompt;

        public ValdazaColumn(object parent) : base(FACTORY, parent) {
        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public string Heading {
            get {
                return this.Format(this._heading);
            }
            set {
                // Parsing happens on assignment, so the field never keeps the raw string, and the
                // getter rebuilds the text through Format.
                this._heading = ValdazaElement.Parse(value);
            }
        }

        public string GetHeading(ProgEvalContext evalCtx) {
            // Evaluates the stored heading in evalCtx and converts the result to a string. The
            // other context-taking string getters work the same way, each on its own field.
            return ValdazaElement.GetStringValue(this._heading, evalCtx);
        }

        public string HeadingColspan {
            get {
                return this.Format(this._headingColspan);
            }
            set {
                this._headingColspan = ValdazaElement.Parse(value);
            }
        }

        public string GetHeadingColspan(ProgEvalContext evalCtx) {
            return ValdazaElement.GetStringValue(this._headingColspan, evalCtx);
        }

        /// <summary>
        /// Unlike the string properties, this one has no parsing setter, so it can hold a raw
        /// string until CompileExpression parses it.
        /// </summary>
        public object HeadingVisibleCol {
            get;
            set;
        }

        /// <summary>
        /// A missing attribute means the heading column is visible, and any set value is evaluated
        /// in evalCtx and unboxed as a boolean.
        /// </summary>
        public bool GetHeadingVisibleCol(ProgEvalContext evalCtx) {
            if (HeadingVisibleCol == null) {
                return true;
            }  else {
                return UbiBoolean.Unbox(ValdazaElement.GetValue(HeadingVisibleCol, evalCtx));
            }
        }

        public string ActionHeading {
            get {
                return this.Format(this._actionHeading);
            }
            set {
                this._actionHeading = ValdazaElement.Parse(value);
            }
        }

        public string GetActionHeading(ProgEvalContext evalCtx) {
            return ValdazaElement.GetStringValue(this._actionHeading, evalCtx);
        }

        [Category("BaseParameter")]
        public string Footer {
            get {
                return this.Format(this._footer);
            }
            set {
                this._footer = ValdazaElement.Parse(value);
            }
        }

        public string GetFooter(ProgEvalContext evalCtx) {
            return ValdazaElement.GetStringValue(this._footer, evalCtx);
        }

        [Category("BaseParameter")]
        public string Value {
            get {
                return this.Format(this._value);
            }
            set {
                this._value = ValdazaElement.Parse(value);
            }
        }

        public string GetValue(ProgEvalContext evalCtx) {
            return ValdazaElement.GetStringValue(this._value, evalCtx);
        }

        [Category("BaseParameter")]
        public string Prompt {
            get {
                return this.Format(this._prompt);
            }
            set {
                this._prompt = ValdazaElement.Parse(value);
            }
        }

        public string GetPrompt(ProgEvalContext evalCtx) {
            return ValdazaElement.GetStringValue(this._prompt, evalCtx);
        }

        [Category("BaseParameter")]
        public string Sort {
            get;
            set;
        }

        /// <summary>
        /// Returns the stored sort text as it is. It takes no context because Sort is never parsed
        /// or compiled.
        /// </summary>
        public string GetSort() {
            return Sort;
        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public object IsDefaultSort {
            get;
            set;
        }

        /// <summary>
        /// A missing isDefaultSort reads as false, and any set value is unboxed as a boolean.
        /// GetNoWrap and GetNoWrapHeader follow the same rule.
        /// </summary>
        public bool GetIsDefaultSort() {
            if (IsDefaultSort == null) {
                return false;
            }  else {
                return UbiBoolean.Unbox(IsDefaultSort);
            }
        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public object NoWrap {
            get;
            set;
        }

        public bool GetNoWrap() {
            if (NoWrap == null) {
                return false;
            } else {
                return UbiBoolean.Unbox(NoWrap);
            }
        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public object NoWrapHeader {
            get;
            set;
        }

        public bool GetNoWrapHeader() {
            if (NoWrapHeader == null) {
                return false;
            } else {
                return UbiBoolean.Unbox(NoWrapHeader);
            }
        }

        protected override void CompileExpression(ProgCompileContext compileContext) {
            base.CompileExpression(compileContext);
            // Each field is replaced in place by its compiled form, and the first argument pairs
            // the class name with the attribute name.
            _heading = ValdazaElement.Compile("ValdazaColumn@heading", _heading, compileContext);
            _headingColspan = ValdazaElement.Compile("ValdazaColumn@headingColspan", _headingColspan, compileContext);
            // A string assigned to HeadingVisibleCol is parsed here before compiling, because its
            // setter did not parse it the way Heading's does.
            if (HeadingVisibleCol is string) {
                HeadingVisibleCol = ValdazaElement.Parse((string)HeadingVisibleCol);
            }
            HeadingVisibleCol = ValdazaElement.Compile("ValdazaColumn@headingVisibleCol", HeadingVisibleCol, compileContext);
            _actionHeading = ValdazaElement.Compile("ValdazaColumn@actionHeading", _actionHeading, compileContext);
            _footer = ValdazaElement.Compile("ValdazaColumn@footer", _footer, compileContext);
            _value = ValdazaElement.Compile("ValdazaColumn@value", _value, compileContext);
            _prompt = ValdazaElement.Compile("ValdazaColumn@prompt", _prompt, compileContext);
        }

        /// <summary>
        /// Gives true only for valdaza_listBase and valdaza_combobox elements. Any other element,
        /// and null, gives false.
        /// </summary>
        public bool IsOkForStyleMapping(ValdazaElement elm) {
            return elm is valdaza_listBase || elm is valdaza_combobox;
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
            // Applies the operation to the base expressions, then to heading, action heading,
            // footer, value and prompt in that order. The && chain stops at the first false and
            // returns false.
            return (true && base.PropagateOperationToExpression(operation, parameter) && operation.ApplyTo(ValdazaElement.GetExpression(_heading), parameter) && operation.ApplyTo(ValdazaElement.GetExpression(_actionHeading), parameter) && operation.ApplyTo(ValdazaElement.GetExpression(_footer), parameter) && operation.ApplyTo(ValdazaElement.GetExpression(_value), parameter) && operation.ApplyTo(ValdazaElement.GetExpression(_prompt), parameter));
        }

        /// <summary>
        /// Returns the evaluated value as an object and keeps its type, whereas GetValue converts
        /// it to a string. GetBindingValue below returns the same result.
        /// </summary>
        public object GetValueObject(ProgEvalContext evalCtx) {
            return ValdazaElement.GetValue(this._value, evalCtx);
        }

        public UbiExpression GetValueExp() {
            return ValdazaElement.GetExpression(_value);
        }

        /// <summary>
        /// Uses the domain of the expression when _value is a UbiExpression. A null or
        /// non-expression value falls back to the string domain.
        /// </summary>
        public UbiDomain GetValueDomain() {
            if ((this._value is UbiExpression) && (this._value != null)) {
                return ((UbiExpression)(this._value)).Domain;
            } else {
                return UbiString.DefaultDomain;
            }
        }

        public override bool DirectRefresh() {
            return true;
        }

        public override string ResourceType {
            get {
                return ValdazaResourceStrings.LIST_RESOURCE;
            }
        }

        public object GetBindingValue(ProgEvalContext ctx) {
            return ValdazaElement.GetValue(this._value, ctx);
        }

        /// <summary>
        /// Returns "section" for every context, and evalCtx is not read.
        /// </summary>
        public override string GetDefaultAjaxTarget(ProgEvalContext evalCtx) {
            return "section";
        }
    }
}

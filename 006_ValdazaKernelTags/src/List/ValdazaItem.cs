/*
 * Describes one item of a list tag. Its Factory registers prompt and value as string-domain
 * expression attributes, and the item stores each one parsed until CompileExpression replaces it
 * with its compiled form. Render code reaches the item's children by position through GetColumn
 * and GetCell. It evaluates prompt and value either as strings or as raw objects, together with
 * their domains.
 */
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Resource;
using System.Collections.Generic;
using System.ComponentModel;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Tags.Render;

namespace Valdaza.Kernel.Tags.List {
    /// <summary>
    /// Item tag of a list, valdaza-list:item. Its prompt and value are expressions, and its children
    /// are read by position as columns or cells.
    /// </summary>
    public sealed class ValdazaItem : ValdazaRenderChainedElement {

        /// <summary>
        /// Registers this class for the item tag under the valdaza-list prefix.
        /// </summary>
        public static ValdazaItem.Factory FACTORY = new ValdazaItem.Factory("ValdazaItem", "item", "valdaza-list", typeof (ValdazaItem));

        public new class Factory : ValdazaRenderChainedElement.Factory {

            public readonly UbiValdazaProperty PromptProperty;

            public readonly UbiValdazaProperty ValueProperty;

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp) {
                this.PromptProperty = new UbiValdazaProperty(this, "prompt", "prompt", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
                this.ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain, ValdazaExpressionModeEnum.BOTH);
            }

            public override UbiSerializableObject CreateObject(object parent) {
                return new ValdazaItem(parent);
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

        private object _prompt;

        private object _value;

        public ValdazaItem(object parent) : base(FACTORY, parent) {
        }

        /// <summary>
        /// Returns null when the item has no children or when the child at index is not a
        /// ValdazaColumn. Any other index is handed to GetChild as it is.
        /// </summary>
        public ValdazaColumn GetColumn(int index) {
            if (this.ChildrenCount == 0) {
                return null;
            }  else {
                return this.GetChild(index) as ValdazaColumn;
            }
        }

        /// <summary>
        /// Same lookup as GetColumn but filtered to ValdazaCell, so a given child position yields a
        /// column or a cell, never both.
        /// </summary>
        public ValdazaCell GetCell(int index) {
            if (this.ChildrenCount == 0) {
                return null;
            } else {
                return this.GetChild(index) as ValdazaCell;
            }
        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public string Prompt {
            get {
                return this.Format(this._prompt);
            }
            set {
                // The text is parsed at once, and the Prompt getter turns it back into text
                // through Format.
                this._prompt = ValdazaElement.Parse(value);
            }
        }

        public string GetPrompt(ProgEvalContext evalCtx) {
            return ValdazaElement.GetStringValue(this._prompt, evalCtx);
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

        /// <summary>
        /// Compiles the base element's expressions first, then prompt and value in place.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext) {
            base.CompileExpression(compileContext);
            _prompt = ValdazaElement.Compile("ValdazaItem@prompt", _prompt, compileContext);
            _value = ValdazaElement.Compile("ValdazaItem@value", _value, compileContext);
        }

        /// <summary>
        /// Same check as the column's: true only for valdaza_listBase and valdaza_combobox
        /// elements.
        /// </summary>
        public bool IsOkForStyleMapping(ValdazaElement elm) {
            return elm is valdaza_listBase || elm is valdaza_combobox;
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
            // Visits the base, then prompt, then value, and stops at the first operation that
            // returns false.
            return (true && base.PropagateOperationToExpression(operation, parameter) && operation.ApplyTo(ValdazaElement.GetExpression(_prompt), parameter) && operation.ApplyTo(ValdazaElement.GetExpression(_value), parameter));
        }

        /// <summary>
        /// Returns the evaluated prompt without conversion, to be read with GetPromptDomain, while
        /// GetPrompt returns it as text.
        /// </summary>
        public object GetPromptValue(ProgEvalContext evalCtx) {
            return ValdazaElement.GetValue(this._prompt, evalCtx);
        }

        public UbiDomain GetPromptDomain() {
            // Falls back to the string domain when the prompt is null or not an expression.
            // GetValueDomain applies the same rule to the value.
            if ((this._prompt is UbiExpression) && (this._prompt != null)) {
                return ((UbiExpression)(this._prompt)).Domain;
            } else {
                return UbiString.DefaultDomain;
            }
        }

        public object GetValueObject(ProgEvalContext ctx) {
            return ValdazaElement.GetValue(this._value, ctx);
        }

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
    }
}

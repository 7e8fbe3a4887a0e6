namespace Valdaza.Kernel.Tags.Render
{
    using System;
    using System.ComponentModel;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Compiler;

    /// <summary>
    /// Element that renders to an HTML input type="password".
    /// </summary>
    public sealed class valdaza_password : valdaza_formelement
    {
        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_password element.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_password(object parent) : base(FACTORY, parent)
        {}

        /// <summary>
        /// Static factory shared by all password elements. It must be initialised before any
        /// instance is built, because the constructor passes it to the base.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_password", "password", "valdaza-render", typeof(valdaza_password));

        /// <summary>
        /// Localized display strings for the designer come from the shared generic strings
        /// resource.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory : valdaza_formelement.Factory
        {
            #region Construction
            /// <summary>
            /// The base factory registers the common form-element properties first; the
            /// password-specific ones are added after it.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // Pattern mode lets the attribute hold an expression that is compiled later, not
                // just a literal.
                RowsProperty = new UbiValdazaProperty(this, "rows", "rows", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Pattern);
                // Declared like rows: a string in Pattern mode, kept in the designer under the
                // same name.
                ColsProperty = new UbiValdazaProperty(this, "cols", "cols", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Pattern);
            }
            #endregion
            #region UbiClass Overrides
            /// <summary>
            /// Creates a new instance of the object described by this factory.
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override UbiSerializableObject CreateObject(object parent)
            { return new valdaza_password(parent); }
            /// <summary>
            /// The designer may edit this tag.
            /// </summary>
            public override bool IsEditEnabled
            { get { return true; } }
            /// <summary>
            /// Concrete, so the factory creates instances.
            /// </summary>
            public override bool IsAbstract
            { get { return false; } }
            #endregion
            // attributes of HTML input element specific to type="password"
            public readonly UbiValdazaProperty RowsProperty;
            /// <summary>
            /// These are kept as fields so the editor can find the property meta objects by
            /// reference.
            /// </summary>
            public readonly UbiValdazaProperty ColsProperty;
        }
        #endregion

        #region valdaza_password Members

        /// <summary>
        /// Holds the parsed form of the attribute text: first the parse result, then the compiled
        /// expression once CompileExpression has run.
        /// </summary>
        private object _rows;
        /// <summary>
        /// Gets or sets the rows expressed in an input context with the GetRows accessor.
        /// </summary>
        [Category("BaseParameter")]
        public string Rows
        {
            // Formats the stored value back to attribute text for the designer and for
            // serialization.
            get { return Format(_rows); }
            // Setting re-parses the text, which replaces any previously compiled expression until
            // the next compile.
            set { _rows = ValdazaElement.Parse(value); }
        }

        /// <summary>
        /// Gets the rows in output contexts.
        /// </summary>
        /// <param name="evalCtx">Evaluation context.</param>
        /// <returns>Rows.</returns>
        public string GetRows(ProgEvalContext evalCtx)
        {
            // Evaluates the stored value against the render context, so results can differ per
            // evaluation.
            return ValdazaElement.GetStringValue(_rows, evalCtx);
        }

        /// <summary>
        /// The same lifecycle as _rows: parsed on set, compiled in CompileExpression, evaluated in
        /// GetCols.
        /// </summary>
        private object _cols;
        /// <summary>
        /// Gets or sets the cols expressed in an input context with the GetCols accessor.
        /// </summary>
        [Category("BaseParameter")]
        public string Cols
        {
            get { return Format(_cols); }
            set { _cols = ValdazaElement.Parse(value); }
        }

        /// <summary>
        /// Gets the cols in output contexts.
        /// </summary>
        /// <param name="evalCtx">Evaluation context.</param>
        /// <returns>Cols.</returns>
        public string GetCols(ProgEvalContext evalCtx)
        {
            // Evaluated per render context, like GetRows.
            return ValdazaElement.GetStringValue(_cols, evalCtx);
        }
        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// The base properties are compiled before this element's own. Each field is replaced by
        /// its compiled form, and the name string labels the expression's origin.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // Compile our properties' expressions
            base.CompileExpression(compileContext);
            // The label "valdaza_password@rows" follows the element@attribute form used by the other
            // tags.
            _rows = ValdazaElement.Compile("valdaza_password@rows", _rows, compileContext);
            _cols = ValdazaElement.Compile("valdaza_password@cols", _cols, compileContext);
        }

        /// <summary>
        /// Applies the operation to the expression of this element's property if the operation asks for propagation.
        /// </summary>
        /// <param name="operation">UbiOperation to apply.</param>
        /// <param name="parameter">Parameter of the operation.</param>
        /// <returns>True if the operation should propagate to parent elements and collections.</returns>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // Starts true so that the first call always runs; after that, && stops at the first
            // false.
            bool bDoRecurse = true;

            // The base is visited first. If it returns false, the rows and cols expressions are
            // not visited at all.
            bDoRecurse = bDoRecurse && base.PropagateOperationToExpression(operation, parameter);
            // Each later step runs only while every earlier step has returned true, in the order
            // base, rows, cols.
            bDoRecurse = bDoRecurse && operation.ApplyTo(ValdazaElement.GetExpression(_rows), parameter);
            bDoRecurse = bDoRecurse && operation.ApplyTo(ValdazaElement.GetExpression(_cols), parameter);
            return bDoRecurse;
        }
        #endregion
    }
}

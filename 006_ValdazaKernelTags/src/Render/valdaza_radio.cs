namespace Valdaza.Kernel.Tags.Render
{
    using System;
    using System.ComponentModel;
    using Valdera.Desktop.Design;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Tags.Enum;

    /// <summary>
    /// Element that renders to an HTML input type="radio".
    /// </summary>
    public sealed class valdaza_radio : valdaza_formelement
    {
        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_radio element.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_radio(object parent) : base(FACTORY, parent)
        {}

        /// <summary>
        /// Static factory for the radio tag, passed to every instance's base constructor.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_radio", "radio", "valdaza-render", typeof(valdaza_radio));

        /// <summary>
        /// Designer strings come from the shared generic resource.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory : valdaza_formelement.Factory
        {
            #region Construction
            /// <summary>
            /// The radio-specific properties are added after the form-element base properties.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // "selected" is an expression string in Pattern mode, compiled later.
                SelectedProperty = new UbiValdazaProperty(this, "selected", "selected", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Pattern);
                // Appearance takes its domain from ValdazaCheckRadioAppearanceEnum. The true flag is
                // passed to MakeDomain as given.
                AppearanceProperty = new UbiValdazaProperty(this, "appearance", "appearance", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaCheckRadioAppearanceEnum), true));
                // groupName is declared without an expression mode and is stored as plain text.
                GroupNameProperty = new UbiValdazaProperty(this, "groupName", "groupName", UbiString.DefaultDomain);
            }
            #endregion
            #region UbiClass Overrides
            /// <summary>
            /// Creates a new instance of the object described by this factory.
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override UbiSerializableObject CreateObject(object parent)
            { return new valdaza_radio(parent); }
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
            // attributes of HTML input element specific to type="radio"
            public readonly UbiValdazaProperty SelectedProperty;
            /// <summary>
            /// Kept as fields so the editor can reach each property meta object.
            /// </summary>
            public readonly UbiValdazaProperty AppearanceProperty;
            /// <summary>
            /// The matching GroupName property is hidden from the property grid by
            /// Browsable(false).
            /// </summary>
            public readonly UbiValdazaProperty GroupNameProperty;
        }
        #endregion

        #region valdaza_radio Members

        /// <summary>
        /// Parsed on set, compiled in CompileExpression and evaluated in GetSelected.
        /// </summary>
        private object _selected;
        /// <summary>
        /// Gets or sets the selected expressed in an input context with the GetSelected accessor.
        /// </summary>
        [Category("BaseParameter")]
        public string Selected
        {
            // Formats the stored value back to attribute text.
            get { return Format(_selected); }
            // Re-parsing drops any compiled form until the next compile.
            set { _selected = ValdazaElement.Parse(value); }
        }

        /// <summary>
        /// Gets the selected in output contexts.
        /// </summary>
        /// <param name="evalCtx">Evaluation context.</param>
        /// <returns>Selected.</returns>
        public string GetSelected(ProgEvalContext evalCtx)
        {
            // Returned as a string. Any boolean meaning is up to the caller.
            return ValdazaElement.GetStringValue(_selected, evalCtx);
        }

        /// <summary>
        /// Gets or sets a tri-state value that specifies whether widget is displayed as a check box, radio button, or button.
        /// </summary>
        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public ValdazaCheckRadioAppearanceEnum? Appearance { get; set; }

        /// <summary>
        /// Null means no appearance was chosen. UbiNullEnumConverter lets the grid show and set
        /// that empty state.
        /// </summary>
        public ValdazaCheckRadioAppearanceEnum? GetAppearance()
        {
            return Appearance;
        }

        /// <summary>
        /// Gets or sets the name of an entity group to which this widget belongs.
        /// </summary>
        [Browsable(false)]
        [Category("BaseParameter")]
        public string GroupName { get; set; }

        /// <summary>
        /// Returns the raw text; it is not evaluated.
        /// </summary>
        public string GetGroupName()
        {
            return GroupName;
        }

        /// <summary>
        /// Gets the value of the radio in output contexts.
        /// </summary>
        /// <param name="ctx">Evaluation context.</param>
        /// <returns>Radio value.</returns>
        public string GetRadioValue(ProgEvalContext ctx)
        {
            // Delegates to the inherited GetValue, so the radio value follows whatever the form
            // element evaluates.
            return GetValue(ctx);
        }
        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// Only "selected" is compiled here. Appearance and GroupName are not expressions.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // Compile our properties' expressions
            base.CompileExpression(compileContext);
            _selected = ValdazaElement.Compile("valdaza_radio@selected", _selected, compileContext);
        }

        /// <summary>
        /// Applies the operation to the expression of this element's property if the operation asks for propagation.
        /// </summary>
        /// <param name="operation">UbiOperation to apply.</param>
        /// <param name="parameter">Parameter of the operation.</param>
        /// <returns>True if the operation should propagate to parent elements and collections.</returns>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // Starts true so that the base is always visited.
            bool bDoRecurse = true;

            // The base is visited first. A false result skips the selected expression.
            bDoRecurse = bDoRecurse && base.PropagateOperationToExpression(operation, parameter);
            // Runs only while the base has returned true.
            bDoRecurse = bDoRecurse && operation.ApplyTo(ValdazaElement.GetExpression(_selected), parameter);
            return bDoRecurse;
        }
        #endregion
    }
}

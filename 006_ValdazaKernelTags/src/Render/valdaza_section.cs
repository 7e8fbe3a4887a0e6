namespace Valdaza.Kernel.Tags.Render
{
    using System;
    using System.ComponentModel;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Compiler;

    /// <summary>
    /// Element that renders to an HTML fieldset with a legend entry.
    /// </summary>
    public sealed class valdaza_section : ValdazaRenderContainerElement
    {
        /// <summary>
        /// Static factory for the section tag, passed to every instance's base constructor.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_section", "section", "valdaza-render", typeof(valdaza_section));

        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_section element.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_section(object parent) : base(FACTORY, parent)
        {}

        /// <summary>
        /// Designer strings come from the shared generic resource.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderContainerElement.Factory
        {
            #region Construction
            /// <summary>
            /// The section-specific properties are added after the container base properties.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // None of these three properties has an expression mode; they are stored as
                // literal values.
                TitleProperty = new UbiValdazaProperty(this, "title", "title", UbiString.DefaultDomain);
                // drawBorder uses the boolean domain, matching how GetDrawBorder unboxes it.
                DrawBorderProperty = new UbiValdazaProperty(this, "drawBorder", "drawBorder", UbiBoolean.DefaultDomain);
                // role is a plain string.
                RoleProperty = new UbiValdazaProperty(this, "role", "role", UbiString.DefaultDomain);
            }
            #endregion
            #region UbiClass Overrides
            /// <summary>
            /// Creates a new instance of the object described by this factory.
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override UbiSerializableObject CreateObject(object parent)
            { return new valdaza_section(parent); }
            /// <summary>
            /// False keeps this tag out of the designer's editing.
            /// </summary>
            public override bool IsEditEnabled
            { get { return false; } }
            /// <summary>
            /// Concrete, so the factory creates instances.
            /// </summary>
            public override bool IsAbstract
            { get { return false; } }
            #endregion
            // adding a reference to a metaproperty, to be used by the editor to identify and interact with the property meta object
            public readonly UbiValdazaProperty TitleProperty;
            /// <summary>
            /// Kept as fields so the editor can reach each property meta object.
            /// </summary>
            public readonly UbiValdazaProperty DrawBorderProperty;
            /// <summary>
            /// All three matching properties are hidden from the grid by Browsable(false).
            /// </summary>
            public readonly UbiValdazaProperty RoleProperty;
        }
        #endregion
        #region valdaza_section Members

        /// <summary>
        /// Gets or sets the title of the fieldset.
        /// </summary>
        [Browsable(false)]
        public string Title { get; set; }

        /// <summary>
        /// Gets the title in output contexts.
        /// </summary>
        /// <returns>Title</returns>
        public string GetTitle()
        {
            // Returned as stored, without evaluation, so null is possible.
            return Title;
        }

        /// <summary>
        /// Gets or sets the Boolean value indicating whether the section appears as a fieldset with a border.
        /// </summary>
        [Browsable(false)]
        public object DrawBorder { get; set; }

        /// <summary>
        /// Gets the DrawBorder in output contexts.
        /// </summary>
        /// <returns>DrawBorder flag.</returns>
        public bool GetDrawBorder()
        {
            // An unset value means no border.
            if (DrawBorder == null)
            {
                // Returning here avoids unboxing null.
                return false;
            }

            // Unboxed directly, so a non-boolean stored value is handled by UbiBoolean.Unbox.
            return UbiBoolean.Unbox(DrawBorder);
        }

        /// <summary>
        /// Hidden from the property grid; set only through markup.
        /// </summary>
        [Browsable(false)]
        public string Role { get; set; }

        public string GetRole() {
            // Returned as stored, possibly null.
            return Role;
        }

        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// No expressions of its own, so only the base is compiled.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // Compile our properties' expressions
            base.CompileExpression(compileContext);
        }

        /// <summary>
        /// Applies the operation to the expression of this element's property if the operation asks for propagation.
        /// </summary>
        /// <param name="operation">UbiOperation to apply.</param>
        /// <param name="parameter">Parameter of the operation.</param>
        /// <returns>True if the operation should propagate to parent elements and collections.</returns>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // The result is exactly the base result.
            return base.PropagateOperationToExpression(operation, parameter);
        }
        #endregion
    }
}

namespace Valdaza.Kernel.Tags.Render
{
    using System;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Tags.Publications.Interface;
    using Valdaza.Kernel.Tags.Publications.Helpers;

    /// <summary>
    /// valdaza_paper is stored in a *.paper file
    /// It consists of a valdaza_paper root element having sub <valdaza_heading/> elements.
    /// </summary>
    public sealed class valdaza_paper : ValdazaRenderPublicationObject, IPaper, IPubObject
    {
        /// <summary>
        /// The factory is created once per type and passed to every instance's base constructor.
        /// Its tag name "paper" and prefix "valdaza-render" are what map the markup tag to this class.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_paper", "paper", "valdaza-render", typeof(valdaza_paper));

        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_paper element.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_paper(object parent) : base(FACTORY, parent)
        {}
        #endregion

        #region Factory
        /// <summary>
        /// The attribute points the designer at the shared string resource used to show localized
        /// names for this tag and its properties.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory : ValdazaRenderPublicationObject.Factory
        {
            #region Construction
            /// <summary>
            /// This adds no properties of its own, so the paper exposes only what the publication
            /// base factory declares.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) { }
            #endregion
            #region UbiClass Overrides
            /// <summary>
            /// Creates a new instance of the object described by this factory.
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override UbiSerializableObject CreateObject(object parent)
            { return new valdaza_paper(parent); }
            /// <summary>
            /// True lets the screen designer offer this tag for editing.
            /// </summary>
            public override bool IsEditEnabled
            { get { return true; } }
            /// <summary>
            /// False marks this as a concrete tag the factory can instantiate through CreateObject.
            /// </summary>
            public override bool IsAbstract
            { get { return false; } }
            #endregion
        }
        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// There are no expression-valued properties of its own, so only the inherited properties
        /// are compiled.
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
            // With no expressions of its own, the propagation result is exactly the base result.
            return base.PropagateOperationToExpression(operation, parameter);
        }
        #endregion

        #region IPaper members

        /// <summary>
        /// Returns total number of headings.
        /// </summary>
        public int HeadingCount
        {
            // Every child is counted as a heading, so the count holds only if all children are
            // heading elements.
            get { return base.ChildrenCount; }
        }

        /// <summary>
        /// Returns the name of the heading currently displayed.
        /// </summary>
        public string CurrentHeading
        {
            // This returns the same name whatever the state of the paper.
            get { return "head1"; }
        }

        /// <summary>
        /// Allows to enumerate on the headings.
        /// </summary>
        /// <param name="index">Index of the heading to get.</param>
        /// <returns>The heading corresponding to the index.</returns>
        public IHeading GetHeading(int index)
        {
            // The double cast throws InvalidCastException if the child at this index does not
            // implement IHeading. The index range is whatever the base GetChild accepts.
            return (IHeading)(object)base.GetChild(index);
        }

        /// <summary>
        /// Allows to get a heading by its name.
        /// </summary>
        /// <param name="headingName">Name of heading.</param>
        /// <returns>The heading with the requested name.</returns>
        public IHeading GetHeading(string headingName)
        {
            // The result is cast the same way as the indexed overload, so a matching child that is
            // not a heading throws InvalidCastException.
            return (IHeading)(object)base.GetChild(headingName);
        }
        #endregion

        #region IPubObject members
        /// <summary>
        /// Explicit interface implementation: callers holding an IPubObject reach the base GetName
        /// through this member.
        /// </summary>
        string IPubObject.GetName(ProgEvalContext ctx)
        {
            return base.GetName(ctx);
        }
        #endregion
    }
}

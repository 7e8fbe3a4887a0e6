/*
 * Declares the eval render tag's static factory and the nested Factory type that builds it. The
 * static FACTORY instance carries the element name, the markup tag name and the prefix. Its
 * constructor defines the three markup properties the element reads: expression,
 * designTimeExpression and designTimeIgnoreSubElement. CreateObject then builds valdaza_eval
 * instances, whose constructor passes FACTORY back to the base element.
 */
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;

namespace Valdaza.Kernel.Tags.Render {
    #region Factory Class
    public sealed partial class valdaza_eval : ValdazaRenderContainerElement {
        /// <summary>
        /// Registers the tag as "eval" under the "valdaza-render" prefix; the first name is the element
        /// name, the second the markup tag name.
        /// </summary>
        public static valdaza_eval.Factory FACTORY = new valdaza_eval.Factory("valdaza_eval", "eval", "valdaza-render",typeof(valdaza_eval));

        #region Factory Class
        [Sage.Shared.Core.GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderContainerElement.Factory {

            #region Constructor
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp) {
                #region Properties Initialization
                // The expression is parsed in Script mode. The design-time expression on the next
                // line accepts Any mode, and the element's _doEval looks for certain plain string
                // values there, such as "always" or "never".
                this.ExpressionProperty = new UbiValdazaProperty(this, "expression", "expression", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Script);
                this.DesignTimeExpressionProperty = new UbiValdazaProperty(this, "designTimeExpression", "designTimeExpression", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Any);
                // The boolean domain matches the element's object-typed
                // DesignTimeIgnoreSubElement, which is read through UbiBoolean.Unbox.
                this.DesignTimeIgnoreSubElementProperty = new UbiValdazaProperty(this, "designTimeIgnoreSubElement", "designTimeIgnoreSubElement", UbiBoolean.DefaultDomain);
                #endregion
            }
            #endregion

            public readonly UbiValdazaProperty ExpressionProperty;
            public readonly UbiValdazaProperty DesignTimeExpressionProperty;
            public readonly UbiValdazaProperty DesignTimeIgnoreSubElementProperty;

            /// <summary>
            /// Called with the parent object; the new element's constructor hands FACTORY to the
            /// base, tying the instance back to this factory.
            /// </summary>
            public override Valdera.Kernel.Meta.UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_eval(parent);
            }


                                                    
            /// <summary>
            /// Together with IsAbstract returning false, this marks the tag as one that can be
            /// instantiated and edited.
            /// </summary>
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
        #endregion

    }
    #endregion
}

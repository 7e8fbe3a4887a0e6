/*
 * Declares the form tag's static factory and the nested Factory type that builds it. Its
 * constructor defines the nine form properties. binding is parsed as a script, defaultAction in
 * Any mode, validateMode against a domain built from ValdazaValidateModeEnum, and noAutoFocus and
 * noValdazaField as booleans. Method, encryption, displayMandatory and securityToken are plain
 * strings. CreateObject builds valdaza_form instances, whose compiled binding and default action
 * are read back through these property definitions.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;

namespace Valdaza.Kernel.Tags.Render {
    #region Factory Class
    public sealed partial class valdaza_form : ValdazaRenderChainedElement, ValdazaBindingContainerObject, ValdazaBindingObject {
        /// <summary>
        /// Registers the tag as "form" under the "valdaza-render" prefix.
        /// </summary>
        public static valdaza_form.Factory FACTORY = new valdaza_form.Factory("valdaza_form", "form", "valdaza-render",typeof(valdaza_form));

        #region Factory Class
        [Sage.Shared.Core.GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderChainedElement.Factory {

            #region Constructor
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp) {
                #region Properties Initialization
                // Script mode suits the element, which casts the parsed binding to UbiExpression
                // and later compiles it as "valdaza_form@binding".
                this.BindingProperty = new UbiValdazaProperty(this, "binding", "binding", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Script);
                this.MethodProperty = new UbiValdazaProperty(this, "method", "method", UbiString.DefaultDomain);
                this.EncryptionProperty = new UbiValdazaProperty(this, "encryption", "encryption", UbiString.DefaultDomain);
                // The property name is defaultAction, while the second name given here is
                // default_action, so the two differ for this property.
                this.DefaultActionProperty = new UbiValdazaProperty(this, "defaultAction", "default_action", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Any);
                this.DisplayMandatoryProperty = new UbiValdazaProperty(this, "displayMandatory", "displayMandatory", UbiString.DefaultDomain);
                // The second name, validatemethod, differs from the property name, validateMode.
                // The domain is built from the ValdazaValidateModeEnum type, which matches the
                // element's nullable ValidateMode.
                this.ValidateModeProperty = new UbiValdazaProperty(this, "validateMode", "validatemethod", UbiCSharpEnum.Domain.MakeDomain(typeof (ValdazaValidateModeEnum), true));
                this.NoAutoFocusProperty = new UbiValdazaProperty(this, "noAutoFocus", "noAutoFocus", UbiBoolean.DefaultDomain);
                this.NoValdazaFieldProperty = new UbiValdazaProperty(this, "noValdazaField", "noValdazaField", UbiBoolean.DefaultDomain);
                this.SecurityTokenProperty = new UbiValdazaProperty(this, "securityToken", "securityToken", UbiString.DefaultDomain);
                #endregion
            }
            #endregion

            public readonly UbiValdazaProperty BindingProperty;
            public readonly UbiValdazaProperty MethodProperty;
            public readonly UbiValdazaProperty EncryptionProperty;
            public readonly UbiValdazaProperty DefaultActionProperty;
            public readonly UbiValdazaProperty DisplayMandatoryProperty;
            public readonly UbiValdazaProperty ValidateModeProperty;
            public readonly UbiValdazaProperty NoAutoFocusProperty;
            public readonly UbiValdazaProperty NoValdazaFieldProperty;
            public readonly UbiValdazaProperty SecurityTokenProperty;

            /// <summary>
            /// The new form passes FACTORY to its base, linking the instance to these property
            /// definitions.
            /// </summary>
            public override Valdera.Kernel.Meta.UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_form(parent);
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
        #endregion

    }
    #endregion
}

/*
 * Declares the file selector tag's static factory and the nested Factory type that builds it. The
 * nested Factory extends the form-element factory with a single accept string property.
 * CreateObject builds valdaza_fileselector instances, which get every other property from the
 * inherited factory.
 */
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.Tags.Render {
    #region Factory Class
    public sealed partial class valdaza_fileselector : valdaza_formelement {
        /// <summary>
        /// Registers the tag as "fileselector" under the "valdaza-render" prefix.
        /// </summary>
        public static valdaza_fileselector.Factory FACTORY = new valdaza_fileselector.Factory("valdaza_fileselector", "fileselector", "valdaza-render",typeof(valdaza_fileselector));

        #region Factory Class
        [Sage.Shared.Core.GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : valdaza_formelement.Factory {

            #region Constructor
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp) :
                base(name, valdazaTagName, valdazaTagPrefix, tp) {
                #region Properties Initialization
                // Plain string domain with no expression mode. This matches the element's Accept,
                // which is a plain auto-property and is never compiled.
                this.AcceptProperty = new UbiValdazaProperty(this, "accept", "accept", UbiString.DefaultDomain);
                #endregion
            }
            #endregion

            public readonly UbiValdazaProperty AcceptProperty;

            /// <summary>
            /// The new element passes FACTORY to the form-element base, so it also carries the
            /// inherited properties.
            /// </summary>
            public override Valdera.Kernel.Meta.UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_fileselector(parent);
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

namespace Bratania.Services.Declarations.Desktop {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement via la classe StronglyTypedResourceBuilder.
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, éditez le fichier .ResX, puis exécutez ResGen
    // avec l'option /str ou recréez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class EdiTvaResourceErr {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EdiTvaResourceErr() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bratania.Services.Declarations.Desktop.EdiTvaResourceErr", typeof(EdiTvaResourceErr).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BadDateFormat3915 {
            get {
                return ResourceManager.GetString("BadDateFormat3915", resourceCulture);
            }
        }
        
        internal static string BadFormName {
            get {
                return ResourceManager.GetString("BadFormName", resourceCulture);
            }
        }
        
        internal static string BadIntracomSirentLength {
            get {
                return ResourceManager.GetString("BadIntracomSirentLength", resourceCulture);
            }
        }
        
        internal static string BadPaymentId {
            get {
                return ResourceManager.GetString("BadPaymentId", resourceCulture);
            }
        }
        
        internal static string BadPaymentMode {
            get {
                return ResourceManager.GetString("BadPaymentMode", resourceCulture);
            }
        }
        
        internal static string BadTypology {
            get {
                return ResourceManager.GetString("BadTypology", resourceCulture);
            }
        }
        
        internal static string Empty3915 {
            get {
                return ResourceManager.GetString("Empty3915", resourceCulture);
            }
        }
        
        internal static string ErrAnnexe3310Saisie {
            get {
                return ResourceManager.GetString("ErrAnnexe3310Saisie", resourceCulture);
            }
        }
        
        internal static string ErrAucunMontantRembourser {
            get {
                return ResourceManager.GetString("ErrAucunMontantRembourser", resourceCulture);
            }
        }
        
        internal static string ErrCompteRemboursementIncomplet {
            get {
                return ResourceManager.GetString("ErrCompteRemboursementIncomplet", resourceCulture);
            }
        }
        
        internal static string ErrDateCession3519 {
            get {
                return ResourceManager.GetString("ErrDateCession3519", resourceCulture);
            }
        }
        
        internal static string ErrDateCreation3519 {
            get {
                return ResourceManager.GetString("ErrDateCreation3519", resourceCulture);
            }
        }
        
        internal static string ErrDNincompatibleFG {
            get {
                return ResourceManager.GetString("ErrDNincompatibleFG", resourceCulture);
            }
        }
        
        internal static string ErrInfoDemaneurObligatoire {
            get {
                return ResourceManager.GetString("ErrInfoDemaneurObligatoire", resourceCulture);
            }
        }
        
        internal static string ErrLieuDemandeRembObligatoire {
            get {
                return ResourceManager.GetString("ErrLieuDemandeRembObligatoire", resourceCulture);
            }
        }
        
        internal static string ErrNbItemCheque {
            get {
                return ResourceManager.GetString("ErrNbItemCheque", resourceCulture);
            }
        }
        
        internal static string ErrNbItemEspece {
            get {
                return ResourceManager.GetString("ErrNbItemEspece", resourceCulture);
            }
        }
        
        internal static string ErrNbItemPrelev {
            get {
                return ResourceManager.GetString("ErrNbItemPrelev", resourceCulture);
            }
        }
        
        internal static string ErrNbItemVirement {
            get {
                return ResourceManager.GetString("ErrNbItemVirement", resourceCulture);
            }
        }
        
        internal static string ErrorLoadingPdf {
            get {
                return ResourceManager.GetString("ErrorLoadingPdf", resourceCulture);
            }
        }
        
        internal static string ErrorOnValidate {
            get {
                return ResourceManager.GetString("ErrorOnValidate", resourceCulture);
            }
        }
        
        internal static string ErrorSaisieOgaInvalid {
            get {
                return ResourceManager.GetString("ErrorSaisieOgaInvalid", resourceCulture);
            }
        }
        
        internal static string ErrRibRembNotValid {
            get {
                return ResourceManager.GetString("ErrRibRembNotValid", resourceCulture);
            }
        }
        
        internal static string RibNotValid {
            get {
                return ResourceManager.GetString("RibNotValid", resourceCulture);
            }
        }
        
        internal static string UnknowError {
            get {
                return ResourceManager.GetString("UnknowError", resourceCulture);
            }
        }
        
        internal static string WarningAttention3519ARemplir {
            get {
                return ResourceManager.GetString("WarningAttention3519ARemplir", resourceCulture);
            }
        }
    }
}

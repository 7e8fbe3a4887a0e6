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
    internal class EdiTvaResourceStr {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EdiTvaResourceStr() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bratania.Services.Declarations.Desktop.EdiTvaResourceStr", typeof(EdiTvaResourceStr).Assembly);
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
        
        internal static string AlertCloseCaption {
            get {
                return ResourceManager.GetString("AlertCloseCaption", resourceCulture);
            }
        }
        
        internal static string AlertCloseMessage {
            get {
                return ResourceManager.GetString("AlertCloseMessage", resourceCulture);
            }
        }
        
        internal static string Aout {
            get {
                return ResourceManager.GetString("Aout", resourceCulture);
            }
        }
        
        internal static string Avril {
            get {
                return ResourceManager.GetString("Avril", resourceCulture);
            }
        }
        
        internal static string Cheque {
            get {
                return ResourceManager.GetString("Cheque", resourceCulture);
            }
        }
        
        internal static string Decembre {
            get {
                return ResourceManager.GetString("Decembre", resourceCulture);
            }
        }
        
        internal static string EditorName {
            get {
                return ResourceManager.GetString("EditorName", resourceCulture);
            }
        }
        
        internal static string Espece {
            get {
                return ResourceManager.GetString("Espece", resourceCulture);
            }
        }
        
        internal static string Fevrier {
            get {
                return ResourceManager.GetString("Fevrier", resourceCulture);
            }
        }
        
        internal static string Janvier {
            get {
                return ResourceManager.GetString("Janvier", resourceCulture);
            }
        }
        
        internal static string Juillet {
            get {
                return ResourceManager.GetString("Juillet", resourceCulture);
            }
        }
        
        internal static string Juin {
            get {
                return ResourceManager.GetString("Juin", resourceCulture);
            }
        }
        
        internal static string Mai {
            get {
                return ResourceManager.GetString("Mai", resourceCulture);
            }
        }
        
        internal static string Mars {
            get {
                return ResourceManager.GetString("Mars", resourceCulture);
            }
        }
        
        internal static string Novembre {
            get {
                return ResourceManager.GetString("Novembre", resourceCulture);
            }
        }
        
        internal static string Octobre {
            get {
                return ResourceManager.GetString("Octobre", resourceCulture);
            }
        }
        
        internal static string Periode {
            get {
                return ResourceManager.GetString("Periode", resourceCulture);
            }
        }
        
        internal static string Prelevement {
            get {
                return ResourceManager.GetString("Prelevement", resourceCulture);
            }
        }
        
        internal static string SelectTypology {
            get {
                return ResourceManager.GetString("SelectTypology", resourceCulture);
            }
        }
        
        internal static string Septembre {
            get {
                return ResourceManager.GetString("Septembre", resourceCulture);
            }
        }
        
        internal static string TooltipBar {
            get {
                return ResourceManager.GetString("TooltipBar", resourceCulture);
            }
        }
        
        internal static string TooltipRefresh {
            get {
                return ResourceManager.GetString("TooltipRefresh", resourceCulture);
            }
        }
        
        internal static string TooltipReset {
            get {
                return ResourceManager.GetString("TooltipReset", resourceCulture);
            }
        }
        
        internal static string TooltipSave {
            get {
                return ResourceManager.GetString("TooltipSave", resourceCulture);
            }
        }
        
        internal static string TypologyT1 {
            get {
                return ResourceManager.GetString("TypologyT1", resourceCulture);
            }
        }
        
        internal static string TypologyT2 {
            get {
                return ResourceManager.GetString("TypologyT2", resourceCulture);
            }
        }
        
        internal static string TypologyT3 {
            get {
                return ResourceManager.GetString("TypologyT3", resourceCulture);
            }
        }
        
        internal static string TypologyT4 {
            get {
                return ResourceManager.GetString("TypologyT4", resourceCulture);
            }
        }
        
        internal static string Virement {
            get {
                return ResourceManager.GetString("Virement", resourceCulture);
            }
        }
    }
}

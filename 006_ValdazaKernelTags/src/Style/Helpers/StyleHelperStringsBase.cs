namespace Valdaza.Kernel.Tags.Style.Helpers {
    using System.Reflection;
    
    
    /// <summary>
    ///   Classe de chaîne de ressource fortement typée, destinée, entre autres, 
    ///   à la consultation de chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilderEx
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class StyleHelperStringsBase {
        #region Generated Code Start
        
        /// <summary>
        /// Created on first use by the ResourceManager getter and then shared; the unlocked check
        /// may create it twice under races, but both refer to the same resources.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceManager;
        
        /// <summary>
        /// Null means lookups follow the current thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected internal StyleHelperStringsBase() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceManager == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdaza.Kernel.Tags.Style.Helpers.StyleHelperStringsBase", typeof(StyleHelperStringsBase).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
            }
        }

        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de chaîne de ressource fortement typée.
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
        
        #endregion
        
        /// <summary>
        /// Each accessor reads its key from the resource file on every call with the culture above;
        /// a missing key gives null, which the preview then concatenates as empty text.
        /// </summary>
        internal static string PREVIEW_CELL_ALTERNATE {
            get {
                return ResourceManager.GetString("PREVIEW_CELL_ALTERNATE", resourceCulture);
            }
        }
        
        internal static string PREVIEW_CELL_FOOTER {
            get {
                return ResourceManager.GetString("PREVIEW_CELL_FOOTER", resourceCulture);
            }
        }
        
        internal static string PREVIEW_CELL_HEADING {
            get {
                return ResourceManager.GetString("PREVIEW_CELL_HEADING", resourceCulture);
            }
        }
        
        internal static string PREVIEW_CELL_STANDARD {
            get {
                return ResourceManager.GetString("PREVIEW_CELL_STANDARD", resourceCulture);
            }
        }
        
        internal static string PREVIEW_LINK {
            get {
                return ResourceManager.GetString("PREVIEW_LINK", resourceCulture);
            }
        }
        
        internal static string PREVIEW_SAMPLE_TEXT {
            get {
                return ResourceManager.GetString("PREVIEW_SAMPLE_TEXT", resourceCulture);
            }
        }
        
        internal static string PREVIEW_VISITED {
            get {
                return ResourceManager.GetString("PREVIEW_VISITED", resourceCulture);
            }
        }
    }
}

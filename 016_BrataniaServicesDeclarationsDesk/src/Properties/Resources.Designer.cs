namespace Bratania.Services.Declarations.Desktop.Properties {
    /// <summary>
    ///   Ressources de l'assembly : les dispositions de grilles par défaut.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bratania.Services.Declarations.Desktop.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Disposition par défaut de la grille des états par destinataire.
        /// </summary>
        internal static string gridLayout_status {
            get {
                return ResourceManager.GetString("gridLayout_status", resourceCulture);
            }
        }
    }
}

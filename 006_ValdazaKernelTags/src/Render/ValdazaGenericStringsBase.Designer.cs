namespace Valdaza.Kernel.Tags.Render {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ValdazaGenericStringsBase {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ValdazaGenericStringsBase() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase", typeof(ValdazaGenericStringsBase).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentCulture du thread actuel pour toutes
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

        internal static string Alt {
            get {
                return ResourceManager.GetString("Alt", resourceCulture);
            }
        }

        internal static string AnchorName {
            get {
                return ResourceManager.GetString("AnchorName", resourceCulture);
            }
        }

        internal static string Binding {
            get {
                return ResourceManager.GetString("Binding", resourceCulture);
            }
        }

        internal static string Border {
            get {
                return ResourceManager.GetString("Border", resourceCulture);
            }
        }

        internal static string CaptionFontFamily {
            get {
                return ResourceManager.GetString("CaptionFontFamily", resourceCulture);
            }
        }

        internal static string CaptionFontSize {
            get {
                return ResourceManager.GetString("CaptionFontSize", resourceCulture);
            }
        }

        internal static string CaptionFontStyle {
            get {
                return ResourceManager.GetString("CaptionFontStyle", resourceCulture);
            }
        }

        internal static string CaptionFontUnderline {
            get {
                return ResourceManager.GetString("CaptionFontUnderline", resourceCulture);
            }
        }

        internal static string CaptionFontWeight {
            get {
                return ResourceManager.GetString("CaptionFontWeight", resourceCulture);
            }
        }

        internal static string Checked {
            get {
                return ResourceManager.GetString("Checked", resourceCulture);
            }
        }

        internal static string ColNumber {
            get {
                return ResourceManager.GetString("ColNumber", resourceCulture);
            }
        }

        internal static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }

        internal static string Cols {
            get {
                return ResourceManager.GetString("Cols", resourceCulture);
            }
        }

        internal static string DefaultAction {
            get {
                return ResourceManager.GetString("DefaultAction", resourceCulture);
            }
        }

        internal static string DefaultFocus {
            get {
                return ResourceManager.GetString("DefaultFocus", resourceCulture);
            }
        }

        internal static string DefaultValue {
            get {
                return ResourceManager.GetString("DefaultValue", resourceCulture);
            }
        }

        internal static string DefImg {
            get {
                return ResourceManager.GetString("DefImg", resourceCulture);
            }
        }

        internal static string DirectRender {
            get {
                return ResourceManager.GetString("DirectRender", resourceCulture);
            }
        }

        internal static string DisplayMandatory {
            get {
                return ResourceManager.GetString("DisplayMandatory", resourceCulture);
            }
        }

        internal static string EmptyError {
            get {
                return ResourceManager.GetString("EmptyError", resourceCulture);
            }
        }

        internal static string Encryption {
            get {
                return ResourceManager.GetString("Encryption", resourceCulture);
            }
        }

        internal static string Expression {
            get {
                return ResourceManager.GetString("Expression", resourceCulture);
            }
        }

        internal static string FirstIndex {
            get {
                return ResourceManager.GetString("FirstIndex", resourceCulture);
            }
        }

        internal static string FolderName {
            get {
                return ResourceManager.GetString("FolderName", resourceCulture);
            }
        }

        internal static string FontFamily {
            get {
                return ResourceManager.GetString("FontFamily", resourceCulture);
            }
        }

        internal static string FontSize {
            get {
                return ResourceManager.GetString("FontSize", resourceCulture);
            }
        }

        internal static string FontStyle {
            get {
                return ResourceManager.GetString("FontStyle", resourceCulture);
            }
        }

        internal static string FontUnderline {
            get {
                return ResourceManager.GetString("FontUnderline", resourceCulture);
            }
        }

        internal static string FontWeight {
            get {
                return ResourceManager.GetString("FontWeight", resourceCulture);
            }
        }

        internal static string HasImageLabel {
            get {
                return ResourceManager.GetString("HasImageLabel", resourceCulture);
            }
        }

        internal static string HasSection {
            get {
                return ResourceManager.GetString("HasSection", resourceCulture);
            }
        }

        internal static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }

        internal static string hoverColor {
            get {
                return ResourceManager.GetString("hoverColor", resourceCulture);
            }
        }

        internal static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }

        internal static string ImageAction {
            get {
                return ResourceManager.GetString("ImageAction", resourceCulture);
            }
        }

        internal static string ImageKey {
            get {
                return ResourceManager.GetString("ImageKey", resourceCulture);
            }
        }

        internal static string LastIndex {
            get {
                return ResourceManager.GetString("LastIndex", resourceCulture);
            }
        }

        internal static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }

        internal static string Mandatory {
            get {
                return ResourceManager.GetString("Mandatory", resourceCulture);
            }
        }

        internal static string Method {
            get {
                return ResourceManager.GetString("Method", resourceCulture);
            }
        }

        internal static string MissMode {
            get {
                return ResourceManager.GetString("MissMode", resourceCulture);
            }
        }

        internal static string NoBinding {
            get {
                return ResourceManager.GetString("NoBinding", resourceCulture);
            }
        }

        internal static string Onblur {
            get {
                return ResourceManager.GetString("Onblur", resourceCulture);
            }
        }

        internal static string OnChange {
            get {
                return ResourceManager.GetString("OnChange", resourceCulture);
            }
        }

        internal static string OnFocus {
            get {
                return ResourceManager.GetString("OnFocus", resourceCulture);
            }
        }

        internal static string Onmouseout {
            get {
                return ResourceManager.GetString("Onmouseout", resourceCulture);
            }
        }

        internal static string Onmouseover {
            get {
                return ResourceManager.GetString("Onmouseover", resourceCulture);
            }
        }

        internal static string Promp {
            get {
                return ResourceManager.GetString("Promp", resourceCulture);
            }
        }

        internal static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }

        internal static string ResizeMode {
            get {
                return ResourceManager.GetString("ResizeMode", resourceCulture);
            }
        }

        internal static string RootDir {
            get {
                return ResourceManager.GetString("RootDir", resourceCulture);
            }
        }

        internal static string RowBeginAction {
            get {
                return ResourceManager.GetString("RowBeginAction", resourceCulture);
            }
        }

        internal static string RowEndAction {
            get {
                return ResourceManager.GetString("RowEndAction", resourceCulture);
            }
        }

        internal static string Rows {
            get {
                return ResourceManager.GetString("Rows", resourceCulture);
            }
        }

        internal static string SectionHeader {
            get {
                return ResourceManager.GetString("SectionHeader", resourceCulture);
            }
        }

        internal static string Selected {
            get {
                return ResourceManager.GetString("Selected", resourceCulture);
            }
        }

        internal static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }

        internal static string TableHeader {
            get {
                return ResourceManager.GetString("TableHeader", resourceCulture);
            }
        }

        internal static string Target {
            get {
                return ResourceManager.GetString("Target", resourceCulture);
            }
        }

        internal static string TextPosition {
            get {
                return ResourceManager.GetString("TextPosition", resourceCulture);
            }
        }

        internal static string ThumbailHeight {
            get {
                return ResourceManager.GetString("ThumbailHeight", resourceCulture);
            }
        }

        internal static string ThumbailWidth {
            get {
                return ResourceManager.GetString("ThumbailWidth", resourceCulture);
            }
        }

        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }

        internal static string ValidateMethod {
            get {
                return ResourceManager.GetString("ValidateMethod", resourceCulture);
            }
        }

        internal static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }

        internal static string Width {
            get {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }

        internal static string WindowMode {
            get {
                return ResourceManager.GetString("WindowMode", resourceCulture);
            }
        }
    }
}

namespace Bratania.Services.Archives.Bizlog.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator"+
        "", "14.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.10/webserviceArchive/ArchiveService.asmx")]
        public string Sage_Bratania_Services_Archives_Bizlog_ArchiveService1_ArchiveService {
            get {
                return ((string)(this["Sage_Bratania_Services_Archives_Bizlog_ArchiveService1_ArchiveService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.10/webserviceArchive/ArchiveService.asmx")]
        public string Sage_Bratania_Services_Archives_Bizlog_ArchiveWebService1_ArchiveService {
            get {
                return ((string)(this["Sage_Bratania_Services_Archives_Bizlog_ArchiveWebService1_ArchiveService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/EvleRa/EvleRaService.asmx")]
        public string Sage_Bratania_Services_Archives_Bizlog_localhost_EvleRaService {
            get {
                return ((string)(this["Sage_Bratania_Services_Archives_Bizlog_localhost_EvleRaService"]));
            }
        }
    }
}

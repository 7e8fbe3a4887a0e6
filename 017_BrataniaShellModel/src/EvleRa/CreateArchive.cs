using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Bratania.Shell.Model.EvleRa
{
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class ArchiveAuthorizationResult
    {
        private AuthenticationMethod authorizationInfoField;

        private string portalLoginField;

        private string operationKeyField;

        private string seedField;

        private System.DateTime authorizationStampField;

        private string archiveIdField;

        private ServiceOpCoCodeEnum portalNameField;

        private string archiveKeyField;

        private string welviRixURLsField;

        private StatusAuthorization statusField;

        private string userMessageField;

        private string errorMessageField;

        private string informationUrlField;

        /// <remarks/>
        public AuthenticationMethod AuthorizationInfo
        {
            get
            {
                return this.authorizationInfoField;
            }
            set
            {
                this.authorizationInfoField = value;
            }
        }

        /// <remarks/>
        public string PortalLogin
        {
            get
            {
                return this.portalLoginField;
            }
            set
            {
                this.portalLoginField = value;
            }
        }

        /// <remarks/>
        public string OperationKey
        {
            get
            {
                return this.operationKeyField;
            }
            set
            {
                this.operationKeyField = value;
            }
        }

        /// <remarks/>
        public string Seed
        {
            get
            {
                return this.seedField;
            }
            set
            {
                this.seedField = value;
            }
        }

        /// <remarks/>
        public System.DateTime AuthorizationStamp
        {
            get
            {
                return this.authorizationStampField;
            }
            set
            {
                this.authorizationStampField = value;
            }
        }

        /// <remarks/>
        public string ArchiveId
        {
            get
            {
                return this.archiveIdField;
            }
            set
            {
                this.archiveIdField = value;
            }
        }

        /// <remarks/>
        public ServiceOpCoCodeEnum PortalName
        {
            get
            {
                return this.portalNameField;
            }
            set
            {
                this.portalNameField = value;
            }
        }

        /// <remarks/>
        public string ArchiveKey
        {
            get
            {
                return this.archiveKeyField;
            }
            set
            {
                this.archiveKeyField = value;
            }
        }

        /// <remarks/>
        public string WelviRixURLs
        {
            get
            {
                return this.welviRixURLsField;
            }
            set
            {
                this.welviRixURLsField = value;
            }
        }

        /// <remarks/>
        public StatusAuthorization Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        /// <remarks/>
        public string UserMessage
        {
            get
            {
                return this.userMessageField;
            }
            set
            {
                this.userMessageField = value;
            }
        }

        /// <remarks/>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessageField;
            }
            set
            {
                this.errorMessageField = value;
            }
        }

        /// <remarks/>
        public string InformationUrl
        {
            get
            {
                return this.informationUrlField;
            }
            set
            {
                this.informationUrlField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class ArchivePeriod
    {
        private string archivePeriodBeginField;

        private string archivePeriodEndField;

        /// <remarks/>
        public string ArchivePeriodBegin
        {
            get
            {
                return this.archivePeriodBeginField;
            }
            set
            {
                this.archivePeriodBeginField = value;
            }
        }

        /// <remarks/>
        public string ArchivePeriodEnd
        {
            get
            {
                return this.archivePeriodEndField;
            }
            set
            {
                this.archivePeriodEndField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class ArchiveInfo
    {
        private string descriptionField;

        private string archiveIdField;

        private string archiveNameField;

        private string userCodeField;

        private ServiceOpCoCodeEnum opCoCodeField;

        private string commentsField;

        private System.DateTime creationStampField;

        private string archiveSiretField;

        private ArchivePeriod archivePeriodField;

        private string documentHashField;

        private DocumentFormatEnum documentZipField;

        private string archiveSizeField;

        private string archiveWelviRixVersionField;

        /// <remarks/>
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public string ArchiveId
        {
            get
            {
                return this.archiveIdField;
            }
            set
            {
                this.archiveIdField = value;
            }
        }

        /// <remarks/>
        public string ArchiveName
        {
            get
            {
                return this.archiveNameField;
            }
            set
            {
                this.archiveNameField = value;
            }
        }

        /// <remarks/>
        public string UserCode
        {
            get
            {
                return this.userCodeField;
            }
            set
            {
                this.userCodeField = value;
            }
        }

        /// <remarks/>
        public ServiceOpCoCodeEnum OpCoCode
        {
            get
            {
                return this.opCoCodeField;
            }
            set
            {
                this.opCoCodeField = value;
            }
        }

        /// <remarks/>
        public string Comments
        {
            get
            {
                return this.commentsField;
            }
            set
            {
                this.commentsField = value;
            }
        }

        /// <remarks/>
        public System.DateTime CreationStamp
        {
            get
            {
                return this.creationStampField;
            }
            set
            {
                this.creationStampField = value;
            }
        }

        /// <remarks/>
        public string ArchiveSiret
        {
            get
            {
                return this.archiveSiretField;
            }
            set
            {
                this.archiveSiretField = value;
            }
        }

        /// <remarks/>
        public ArchivePeriod ArchivePeriod
        {
            get
            {
                return this.archivePeriodField;
            }
            set
            {
                this.archivePeriodField = value;
            }
        }

        /// <remarks/>
        public string DocumentHash
        {
            get
            {
                return this.documentHashField;
            }
            set
            {
                this.documentHashField = value;
            }
        }

        /// <remarks/>
        public DocumentFormatEnum DocumentZip
        {
            get
            {
                return this.documentZipField;
            }
            set
            {
                this.documentZipField = value;
            }
        }

        /// <remarks/>
        public string ArchiveSize
        {
            get
            {
                return this.archiveSizeField;
            }
            set
            {
                this.archiveSizeField = value;
            }
        }

        /// <remarks/>
        public string ArchiveWelviRixVersion
        {
            get
            {
                return this.archiveWelviRixVersionField;
            }
            set
            {
                this.archiveWelviRixVersionField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class SubSummary
    {
        private string nameField;

        private string filenameField;

        /// <remarks/>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public string Filename
        {
            get
            {
                return this.filenameField;
            }
            set
            {
                this.filenameField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class StandardSummary
    {
        private SubSummary[] subSummariesField;

        private string applicationNameField;

        private string applicationCodeField;

        private string descriptionField;

        private string versionField;

        private System.DateTime creationDateField;

        private string periodTypeField;

        /// <remarks/>
        public SubSummary[] SubSummaries
        {
            get
            {
                return this.subSummariesField;
            }
            set
            {
                this.subSummariesField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string ApplicationName
        {
            get
            {
                return this.applicationNameField;
            }
            set
            {
                this.applicationNameField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string ApplicationCode
        {
            get
            {
                return this.applicationCodeField;
            }
            set
            {
                this.applicationCodeField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public System.DateTime CreationDate
        {
            get
            {
                return this.creationDateField;
            }
            set
            {
                this.creationDateField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string PeriodType
        {
            get
            {
                return this.periodTypeField;
            }
            set
            {
                this.periodTypeField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class ApplicationName
    {
        private string longNameField;

        private string codeField;

        private string versionField;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string LongName
        {
            get
            {
                return this.longNameField;
            }
            set
            {
                this.longNameField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Code
        {
            get
            {
                return this.codeField;
            }
            set
            {
                this.codeField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class TransformationInfo
    {
        private System.Xml.XmlNode styleSheetField;

        private System.DateTime expirationDateField;

        /// <remarks/>
        public System.Xml.XmlNode StyleSheet
        {
            get
            {
                return this.styleSheetField;
            }
            set
            {
                this.styleSheetField = value;
            }
        }

        /// <remarks/>
        public System.DateTime ExpirationDate
        {
            get
            {
                return this.expirationDateField;
            }
            set
            {
                this.expirationDateField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class PortalXmlData
    {
        private System.Xml.XmlNode xmlFileField;

        private System.DateTime expirationDateField;

        /// <remarks/>
        public System.Xml.XmlNode XmlFile
        {
            get
            {
                return this.xmlFileField;
            }
            set
            {
                this.xmlFileField = value;
            }
        }

        /// <remarks/>
        public System.DateTime ExpirationDate
        {
            get
            {
                return this.expirationDateField;
            }
            set
            {
                this.expirationDateField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class TrackingInfo
    {
        private string loginField;

        private string passwordField;

        private System.DateTime expirationDateField;

        private CryptoMethodEnum cryptoMethodField;

        /// <remarks/>
        public string Login
        {
            get
            {
                return this.loginField;
            }
            set
            {
                this.loginField = value;
            }
        }

        /// <remarks/>
        public string Password
        {
            get
            {
                return this.passwordField;
            }
            set
            {
                this.passwordField = value;
            }
        }

        /// <remarks/>
        public System.DateTime ExpirationDate
        {
            get
            {
                return this.expirationDateField;
            }
            set
            {
                this.expirationDateField = value;
            }
        }

        /// <remarks/>
        public CryptoMethodEnum CryptoMethod
        {
            get
            {
                return this.cryptoMethodField;
            }
            set
            {
                this.cryptoMethodField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class EbicsValidationCGU
    {
        private string ebicsValidationUrlField;

        private int ebicsValidationStatusField;

        /// <remarks/>
        public string EbicsValidationUrl
        {
            get
            {
                return this.ebicsValidationUrlField;
            }
            set
            {
                this.ebicsValidationUrlField = value;
            }
        }

        /// <remarks/>
        public int EbicsValidationStatus
        {
            get
            {
                return this.ebicsValidationStatusField;
            }
            set
            {
                this.ebicsValidationStatusField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class ValidationCGU
    {
        private string archiveValidationUrlField;

        private int archiveValidationStatusField;

        /// <remarks/>
        public string ArchiveValidationUrl
        {
            get
            {
                return this.archiveValidationUrlField;
            }
            set
            {
                this.archiveValidationUrlField = value;
            }
        }

        /// <remarks/>
        public int ArchiveValidationStatus
        {
            get
            {
                return this.archiveValidationStatusField;
            }
            set
            {
                this.archiveValidationStatusField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class validationCGU
    {
        private string validationUrlField;

        private int validationStatusField;

        /// <remarks/>
        public string ValidationUrl
        {
            get
            {
                return this.validationUrlField;
            }
            set
            {
                this.validationUrlField = value;
            }
        }

        /// <remarks/>
        public int ValidationStatus
        {
            get
            {
                return this.validationStatusField;
            }
            set
            {
                this.validationStatusField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class UrlsInfo
    {
        private string archiveServiceUrlField;

        private string declarationUrlField;

        private string trackingUrlField;

        private string rescueUrlField;

        private string formSouscriptionTVAField;

        private string formAdhesionTelereglementTVAField;

        private string formSouscriptionTDFCField;

        private string formSouscriptionDUCSField;

        private string formAdhesionTelereglementDUCSField;

        private string formAdhesionEdiPaiementField;

        private validationCGU validationCGUField;

        private string archivePortalUrlField;

        private ValidationCGU archiveValidationCGUField;

        private string ebicsDeclarationUrlField;

        private string ebicsFluxUrlField;

        private string ebicsUpsellUrlField;

        private EbicsValidationCGU ebicsValidationCGUField;

        /// <remarks/>
        public string ArchiveServiceUrl
        {
            get
            {
                return this.archiveServiceUrlField;
            }
            set
            {
                this.archiveServiceUrlField = value;
            }
        }

        /// <remarks/>
        public string DeclarationUrl
        {
            get
            {
                return this.declarationUrlField;
            }
            set
            {
                this.declarationUrlField = value;
            }
        }

        /// <remarks/>
        public string TrackingUrl
        {
            get
            {
                return this.trackingUrlField;
            }
            set
            {
                this.trackingUrlField = value;
            }
        }

        /// <remarks/>
        public string RescueUrl
        {
            get
            {
                return this.rescueUrlField;
            }
            set
            {
                this.rescueUrlField = value;
            }
        }

        /// <remarks/>
        public string FormSouscriptionTVA
        {
            get
            {
                return this.formSouscriptionTVAField;
            }
            set
            {
                this.formSouscriptionTVAField = value;
            }
        }

        /// <remarks/>
        public string FormAdhesionTelereglementTVA
        {
            get
            {
                return this.formAdhesionTelereglementTVAField;
            }
            set
            {
                this.formAdhesionTelereglementTVAField = value;
            }
        }

        /// <remarks/>
        public string FormSouscriptionTDFC
        {
            get
            {
                return this.formSouscriptionTDFCField;
            }
            set
            {
                this.formSouscriptionTDFCField = value;
            }
        }

        /// <remarks/>
        public string FormSouscriptionDUCS
        {
            get
            {
                return this.formSouscriptionDUCSField;
            }
            set
            {
                this.formSouscriptionDUCSField = value;
            }
        }

        /// <remarks/>
        public string FormAdhesionTelereglementDUCS
        {
            get
            {
                return this.formAdhesionTelereglementDUCSField;
            }
            set
            {
                this.formAdhesionTelereglementDUCSField = value;
            }
        }

        /// <remarks/>
        public string FormAdhesionEdiPaiement
        {
            get
            {
                return this.formAdhesionEdiPaiementField;
            }
            set
            {
                this.formAdhesionEdiPaiementField = value;
            }
        }

        /// <remarks/>
        public validationCGU ValidationCGU
        {
            get
            {
                return this.validationCGUField;
            }
            set
            {
                this.validationCGUField = value;
            }
        }

        /// <remarks/>
        public string ArchivePortalUrl
        {
            get
            {
                return this.archivePortalUrlField;
            }
            set
            {
                this.archivePortalUrlField = value;
            }
        }

        /// <remarks/>
        public ValidationCGU ArchiveValidationCGU
        {
            get
            {
                return this.archiveValidationCGUField;
            }
            set
            {
                this.archiveValidationCGUField = value;
            }
        }

        /// <remarks/>
        public string EbicsDeclarationUrl
        {
            get
            {
                return this.ebicsDeclarationUrlField;
            }
            set
            {
                this.ebicsDeclarationUrlField = value;
            }
        }

        /// <remarks/>
        public string EbicsFluxUrl
        {
            get
            {
                return this.ebicsFluxUrlField;
            }
            set
            {
                this.ebicsFluxUrlField = value;
            }
        }

        /// <remarks/>
        public string EbicsUpsellUrl
        {
            get
            {
                return this.ebicsUpsellUrlField;
            }
            set
            {
                this.ebicsUpsellUrlField = value;
            }
        }

        /// <remarks/>
        public EbicsValidationCGU EbicsValidationCGU
        {
            get
            {
                return this.ebicsValidationCGUField;
            }
            set
            {
                this.ebicsValidationCGUField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class AuthorizationInfo
    {
        private AuthenticationMethod authenticationMethodField;

        private string portalLoginField;

        private string operationKeyField;

        private string seedField;

        private System.DateTime authorizationStampField;

        private string declarationIdField;

        private string portalNameField;

        private string signatureField;

        private string declarationUrlField;

        private string trackingUrlField;

        private StatusEnum statusField;

        private string userMessageField;

        private string errorMessageField;

        private string informationUrlField;

        private string loginField;

        private string customerCodeField;

        /// <remarks/>
        public AuthenticationMethod AuthenticationMethod
        {
            get
            {
                return this.authenticationMethodField;
            }
            set
            {
                this.authenticationMethodField = value;
            }
        }

        /// <remarks/>
        public string PortalLogin
        {
            get
            {
                return this.portalLoginField;
            }
            set
            {
                this.portalLoginField = value;
            }
        }

        /// <remarks/>
        public string OperationKey
        {
            get
            {
                return this.operationKeyField;
            }
            set
            {
                this.operationKeyField = value;
            }
        }

        /// <remarks/>
        public string Seed
        {
            get
            {
                return this.seedField;
            }
            set
            {
                this.seedField = value;
            }
        }

        /// <remarks/>
        public System.DateTime AuthorizationStamp
        {
            get
            {
                return this.authorizationStampField;
            }
            set
            {
                this.authorizationStampField = value;
            }
        }

        /// <remarks/>
        public string DeclarationId
        {
            get
            {
                return this.declarationIdField;
            }
            set
            {
                this.declarationIdField = value;
            }
        }

        /// <remarks/>
        public string PortalName
        {
            get
            {
                return this.portalNameField;
            }
            set
            {
                this.portalNameField = value;
            }
        }

        /// <remarks/>
        public string Signature
        {
            get
            {
                return this.signatureField;
            }
            set
            {
                this.signatureField = value;
            }
        }

        /// <remarks/>
        public string DeclarationUrl
        {
            get
            {
                return this.declarationUrlField;
            }
            set
            {
                this.declarationUrlField = value;
            }
        }

        /// <remarks/>
        public string TrackingUrl
        {
            get
            {
                return this.trackingUrlField;
            }
            set
            {
                this.trackingUrlField = value;
            }
        }

        /// <remarks/>
        public StatusEnum Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        /// <remarks/>
        public string UserMessage
        {
            get
            {
                return this.userMessageField;
            }
            set
            {
                this.userMessageField = value;
            }
        }

        /// <remarks/>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessageField;
            }
            set
            {
                this.errorMessageField = value;
            }
        }

        /// <remarks/>
        public string InformationUrl
        {
            get
            {
                return this.informationUrlField;
            }
            set
            {
                this.informationUrlField = value;
            }
        }

        /// <remarks/>
        public string Login
        {
            get
            {
                return this.loginField;
            }
            set
            {
                this.loginField = value;
            }
        }

        /// <remarks/>
        public string CustomerCode
        {
            get
            {
                return this.customerCodeField;
            }
            set
            {
                this.customerCodeField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class ProductInfo
    {
        private string productIdField;

        private string versionField;

        private string serialNumberField;

        /// <remarks/>
        public string ProductId
        {
            get
            {
                return this.productIdField;
            }
            set
            {
                this.productIdField = value;
            }
        }

        /// <remarks/>
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <remarks/>
        public string SerialNumber
        {
            get
            {
                return this.serialNumberField;
            }
            set
            {
                this.serialNumberField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public class DeclarationInfo
    {
        private string descriptionField;

        private string declarationIdField;

        private string userCodeField;

        private ServiceOpCoCodeEnum opCoCodeField;

        private string commentsField;

        private System.DateTime creationStampField;

        private string documentHashField;

        private DocumentFormatEnum documentFormatField;

        private string refDossierField;

        /// <remarks/>
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public string DeclarationId
        {
            get
            {
                return this.declarationIdField;
            }
            set
            {
                this.declarationIdField = value;
            }
        }

        /// <remarks/>
        public string UserCode
        {
            get
            {
                return this.userCodeField;
            }
            set
            {
                this.userCodeField = value;
            }
        }

        /// <remarks/>
        public ServiceOpCoCodeEnum OpCoCode
        {
            get
            {
                return this.opCoCodeField;
            }
            set
            {
                this.opCoCodeField = value;
            }
        }

        /// <remarks/>
        public string Comments
        {
            get
            {
                return this.commentsField;
            }
            set
            {
                this.commentsField = value;
            }
        }

        /// <remarks/>
        public System.DateTime CreationStamp
        {
            get
            {
                return this.creationStampField;
            }
            set
            {
                this.creationStampField = value;
            }
        }

        /// <remarks/>
        public string DocumentHash
        {
            get
            {
                return this.documentHashField;
            }
            set
            {
                this.documentHashField = value;
            }
        }

        /// <remarks/>
        public DocumentFormatEnum DocumentFormat
        {
            get
            {
                return this.documentFormatField;
            }
            set
            {
                this.documentFormatField = value;
            }
        }

        /// <remarks/>
        public string RefDossier
        {
            get
            {
                return this.refDossierField;
            }
            set
            {
                this.refDossierField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    [XmlRootAttribute(Namespace = "http://portal.example/Portal/V3.0/", IsNullable = false)]
    public class AuthenticationHeader : SoapHeader
    {
        private AuthenticationMethod methodField;

        private string loginField;

        private string customerCodeField;

        private string operationKeyField;

        private string seedField;

        private System.DateTime stampField;

        private string signatureField;

        private string accessTokenField;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <remarks/>
        public AuthenticationMethod Method
        {
            get
            {
                return this.methodField;
            }
            set
            {
                this.methodField = value;
            }
        }

        /// <remarks/>
        public string Login
        {
            get
            {
                return this.loginField;
            }
            set
            {
                this.loginField = value;
            }
        }

        /// <remarks/>
        public string CustomerCode
        {
            get
            {
                return this.customerCodeField;
            }
            set
            {
                this.customerCodeField = value;
            }
        }

        /// <remarks/>
        public string OperationKey
        {
            get
            {
                return this.operationKeyField;
            }
            set
            {
                this.operationKeyField = value;
            }
        }

        /// <remarks/>
        public string Seed
        {
            get
            {
                return this.seedField;
            }
            set
            {
                this.seedField = value;
            }
        }

        /// <remarks/>
        public System.DateTime Stamp
        {
            get
            {
                return this.stampField;
            }
            set
            {
                this.stampField = value;
            }
        }

        /// <remarks/>
        public string Signature
        {
            get
            {
                return this.signatureField;
            }
            set
            {
                this.signatureField = value;
            }
        }

        /// <remarks/>
        public string AccessToken
        {
            get
            {
                return this.accessTokenField;
            }
            set
            {
                this.accessTokenField = value;
            }
        }

        /// <remarks/>
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }
    }
}

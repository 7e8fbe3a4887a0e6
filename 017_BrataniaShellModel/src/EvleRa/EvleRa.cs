namespace Bratania.Shell.Model.EvleRa
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://portal.example/Portal/V3.0/")]
    public enum XmlDataId {
        
        /// <remarks/>
        FormTvaConfig,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum DocumentFormatEnum {
        
        /// <remarks/>
        Xml,
        
        /// <remarks/>
        ZipXml,
        
        /// <remarks/>
        Edi,
        
        /// <remarks/>
        ZipEdi,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum CryptoMethodEnum {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Rijndael,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum ServiceTypeEnum {
        
        /// <remarks/>
        EdiTva,
        
        /// <remarks/>
        EdiTdfc,
        
        /// <remarks/>
        EdiDucs,
        
        /// <remarks/>
        EdiDads,
        
        /// <remarks/>
        EdiBank,
        
        /// <remarks/>
        EdiAffacturage,
        
        /// <remarks/>
        EdiDue,
        
        /// <remarks/>
        EdiDna,
        
        /// <remarks/>
        EdiIjss,
        
        /// <remarks/>
        EdiIjssInscription,
        
        /// <remarks/>
        Dadsu_Assur,
        
        /// <remarks/>
        EdiRibToIban,
        
        /// <remarks/>
        EdiFacturage,
        
        /// <remarks/>
        EdiDadsInscription,
        
        /// <remarks/>
        EdiEfacture,
        
        /// <remarks/>
        EdiPaiement,
        
        /// <remarks/>
        EdiAttestationEmployeur,
        
        /// <remarks/>
        EdiDsij,
        
        /// <remarks/>
        EdiCnamInscription,
        
        /// <remarks/>
        EdiRequete,
        
        /// <remarks/>
        EdiDsn,
        
        /// <remarks/>
        EdiDsi,
        
        /// <remarks/>
        EdiIR,
        
        /// <remarks/>
        EdiDrp,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum ServiceOpCoCodeEnum {
        
        /// <remarks/>
        Unknown,
        
        /// <remarks/>
        Ciel,
        
        /// <remarks/>
        SageFrance,
        
        /// <remarks/>
        SageExpert,
        
        /// <remarks/>
        PaieSaas,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum ArchiveType {
        
        /// <remarks/>
        ArchCpt,
        
        /// <remarks/>
        ArchEcf,
        
        /// <remarks/>
        ArchGescom,
        
        /// <remarks/>
        ArchImmo,
        
        /// <remarks/>
        ArchMdp,
        
        /// <remarks/>
        ArchPaie,
        
        /// <remarks/>
        GenericArch,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum AuthenticationMethod {
        
        /// <remarks/>
        SageMD5V1,
        
        /// <remarks/>
        AccessToken,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum StatusAuthorization {
        
        /// <remarks/>
        AuthorizedBySage,
        
        /// <remarks/>
        RejectedBySage,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum StatusEnum {
        
        /// <remarks/>
        AuthorizedBySage,
        
        /// <remarks/>
        ReceivedByEdiPartner,
        
        /// <remarks/>
        TransformedByEdiPartner,
        
        /// <remarks/>
        PostedToDestination,
        
        /// <remarks/>
        AcknowledgedByDestination,
        
        /// <remarks/>
        AcceptedByDestination,
        
        /// <remarks/>
        CanceledByEdiPartner,
        
        /// <remarks/>
        RejectedBySage,
        
        /// <remarks/>
        NonConformantAuthorization,
        
        /// <remarks/>
        TransformationFailed,
        
        /// <remarks/>
        NonConformantEdi,
        
        /// <remarks/>
        NonConformantFormat,
        
        /// <remarks/>
        NonConformantVersion,
        
        /// <remarks/>
        EdiRejectedByDestination,
        
        /// <remarks/>
        UnexpectedDeclaration,
        
        /// <remarks/>
        CommunicationWithDestinationFailed,
        
        /// <remarks/>
        NonConformantXslTransformation,
        
        /// <remarks/>
        SageSendError,
        
        /// <remarks/>
        EdiPartnerSendError,
        
        /// <remarks/>
        VerifiedByEdiPartner,
        
        /// <remarks/>
        NonConformantData,
        
        /// <remarks/>
        PartlyRejected,
        
        /// <remarks/>
        InProgressWithAcceptance,
        
        /// <remarks/>
        PostedThenClosed,
        
        /// <remarks/>
        InProgress,
        
        /// <remarks/>
        InProgressWithErrors,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum EbicsSubscription {
        
        /// <remarks/>
        OuvertSansLimite,
        
        /// <remarks/>
        Ouvert5ParMois,
        
        /// <remarks/>
        Ouvert100ParMois,
        
        /// <remarks/>
        AttenteValidationCGU,
        
        /// <remarks/>
        ContratInexistant,
        
        /// <remarks/>
        Erreur,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1087.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/Portal/V3.0/")]
    public enum EbicsRightState {
        
        /// <remarks/>
        OpcoCodeNonValide,
        
        /// <remarks/>
        AttenteValidationCGU,
        
        /// <remarks/>
        ContratInexistant,
        
        /// <remarks/>
        ContratInactif,
        
        /// <remarks/>
        ContratNonValide,
        
        /// <remarks/>
        DroitsInsuffisants,
        
        /// <remarks/>
        InformationDroitsRestants,
        
        /// <remarks/>
        AlerteDroitsRestants,
        
        /// <remarks/>
        ContratValide,
        
        /// <remarks/>
        ProductIdNonValide,
        
        /// <remarks/>
        AuthentificationErreur,
    }
}

namespace Bratania.Shell.Model.EvleRa {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void RecoverPasswordCompletedEventHandler(object sender, RecoverPasswordCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void TestConnectionCompletedEventHandler(object sender, TestConnectionCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void IsProvisionningOpenCompletedEventHandler(object sender, IsProvisionningOpenCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void GetArchiveAuthorizationCompletedEventHandler(object sender, GetArchiveAuthorizationCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void GetDeclarationAuthorizationCompletedEventHandler(object sender, GetDeclarationAuthorizationCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void GetTrackingInfoCompletedEventHandler(object sender, GetTrackingInfoCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void GetStandardSummariesCompletedEventHandler(object sender, GetStandardSummariesCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void GetPortalXmlDataCompletedEventHandler(object sender, GetPortalXmlDataCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void GetPortalXslStyleSheetCompletedEventHandler(object sender, GetPortalXslStyleSheetCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void GetPortalTransformationCompletedEventHandler(object sender, GetPortalTransformationCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void GetEbicsBankingRightCompletedEventHandler(object sender, GetEbicsBankingRightCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void CountEbicsBankingRightCompletedEventHandler(object sender, CountEbicsBankingRightCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1087.0")]
    public delegate void GetApplicationNamesCompletedEventHandler(object sender, GetApplicationNamesCompletedEventArgs e);
}

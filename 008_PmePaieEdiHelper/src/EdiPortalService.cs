#pragma warning disable 1591

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sage.com/EdiPortal/V3.0/")]
public enum ServiceOpCoCodeEnum {
    
    Unknown,
    
    Ciel,
    
    SageFrance,
    
    SageExpert,
    
    PaieSaas,
    
    SageLive,
    
    SageEM,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sage.com/EdiPortal/V3.0/")]
public enum CheckActivatedExpiryResult {
    
    NotYetActivated,
    
    ActivationDelayExpired,
    
    Activated,
    
    UserUnknown,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sage.com/EdiPortal/V3.0/")]
public enum StatusEnum {
    
    AuthorizedBySage,
    
    ReceivedByEdiPartner,
    
    TransformedByEdiPartner,
    
    VerifiedByEdiPartner,
    
    PostedToDestination,
    
    AcknowledgedByDestination,
    
    AcceptedByDestination,
    
    CanceledByEdiPartner,
    
    AcknowledgedByCustomer,
    
    InvoiceAccepted,
    
    PaymentAccepted,
    
    FileChecked,
    
    ContractChecked,
    
    WaitingForContract,
    
    DocumentChecked,
    
    RejectedBySage,
    
    NonConformantAuthorization,
    
    TransformationFailed,
    
    NonConformantEdi,
    
    NonConformantFormat,
    
    NonConformantVersion,
    
    EdiRejectedByDestination,
    
    UnexpectedDeclaration,
    
    CommunicationWithDestinationFailed,
    
    NonConformantXslTransformation,
    
    SageSendError,
    
    EdiPartnerSendError,
    
    InvoiceRejected,
    
    FileCheckedError,
    
    ContractError,
    
    DocumentCheckedError,
    
    NonConformantData,
    
    PartlyRejected,
    
    InProgressWithAcceptance,
    
    PostedThenClosed,
    
    InProgress,
    
    InProgressWithErrors,
    
    PartnerConformant,
    
    RejectOrAnomaly,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sage.com/EdiPortal/V3.0/")]
public enum DocumentFormatEnum {
    
    Xml,
    
    ZipXml,
    
    Edi,
    
    ZipEdi,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sage.com/EdiPortal/V3.0/")]
public enum AuthenticationMethod {
    
    SageMD5V1,
    
    AccessToken,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void GetUserInfoCompletedEventHandler(object sender, GetUserInfoCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void IsUserRegisteredCompletedEventHandler(object sender, IsUserRegisteredCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void RegenerateActivationMailCompletedEventHandler(object sender, RegenerateActivationMailCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void GetDeclarationStatusesCompletedEventHandler(object sender, GetDeclarationStatusesCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void GetDeclarationStatusesWithInformationCompletedEventHandler(object sender, GetDeclarationStatusesWithInformationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostDsnDeclarationCompletedEventHandler(object sender, PostDsnDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostDucsDeclarationCompletedEventHandler(object sender, PostDucsDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostDadsDeclarationCompletedEventHandler(object sender, PostDadsDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostDadsuInscriptionCompletedEventHandler(object sender, PostDadsuInscriptionCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostDnaDeclarationCompletedEventHandler(object sender, PostDnaDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostTdfcDeclarationCompletedEventHandler(object sender, PostTdfcDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostDueDeclarationCompletedEventHandler(object sender, PostDueDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostTvaDeclarationCompletedEventHandler(object sender, PostTvaDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostAEDeclarationCompletedEventHandler(object sender, PostAEDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostBankingOrderCompletedEventHandler(object sender, PostBankingOrderCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostRibToIbanCompletedEventHandler(object sender, PostRibToIbanCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void CancelBankingOrderCompletedEventHandler(object sender, CancelBankingOrderCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void GetBankingStatusesCompletedEventHandler(object sender, GetBankingStatusesCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostEdiRequeteDeclarationCompletedEventHandler(object sender, PostEdiRequeteDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostEdiDsiDeclarationCompletedEventHandler(object sender, PostEdiDsiDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostEdiIRDeclarationCompletedEventHandler(object sender, PostEdiIRDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostEdiPaiementDeclarationCompletedEventHandler(object sender, PostEdiPaiementDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void PostEdiPartDeclarationCompletedEventHandler(object sender, PostEdiPartDeclarationCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void GetDeclarationsUpdatedCompletedEventHandler(object sender, GetDeclarationsUpdatedCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void GetDeclarationsStatusesUpdatedCompletedEventHandler(object sender, GetDeclarationsStatusesUpdatedCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void TestConnectionCompletedEventHandler(object sender, TestConnectionCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
public delegate void GetDeclarationStatusesEvleRaCompletedEventHandler(object sender, GetDeclarationStatusesEvleRaCompletedEventArgs e);

#pragma warning restore 1591

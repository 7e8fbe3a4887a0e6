/*
 * Names the narrower set of declaration progress states; each name also appears in
 * DeclarationBizlogStatusEnum, which inserts extra states after AcceptedByDestination.
 */
using System.Xml.Serialization;

namespace Bratania.Services.Declarations.Protocol
{
    /// <summary>
    /// Etat d'avancement d'une déclaration (télédéclaration ou téléservice).
    /// </summary>
    public enum DeclarationStatusEnum
    {
        ReceivedBySBM,
        SageSendError,
        AuthorizedBySage,
        EdiPartnerSendError,
        ReceivedByEdiPartner,
        TransformedByEdiPartner,
        VerifiedByEdiPartner,
        PostedToDestination,
        AcknowledgedByDestination,
        AcceptedByDestination,
        /// <summary>
        /// RejectedBySage is 10 here; every later member sits at a different number than its
        /// namesake in DeclarationBizlogStatusEnum.
        /// </summary>
        RejectedBySage,
        NonConformantAuthorization,
        TransformationFailed,
        NonConformantEdi,
        NonConformantFormat,
 		NonConformantVersion,
        EdiRejectedByDestination,
        UnexpectedDeclaration,
        CommunicationWithDestinationFailed,
        CanceledByEdiPartner
    }
}

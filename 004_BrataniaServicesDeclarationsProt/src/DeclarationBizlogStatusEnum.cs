/*
 * Names the progress states of a declaration; it holds every name of DeclarationStatusEnum plus
 * recipient-level, composite and extra error states.
 */
namespace Bratania.Services.Declarations.Protocol
{
    /// <summary>
    /// Etat d'avancement d'une déclaration (télédéclaration ou téléservice).
    /// </summary>
    public enum DeclarationBizlogStatusEnum
    {
        /// <summary>
        /// Values run from 0 in declaration order; ReceivedBySBM through AcceptedByDestination (0
        /// to 9) match DeclarationStatusEnum by number too.
        /// </summary>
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
        InProgress,
        AcceptedByAllRecipients,
        Rescue,
        CommunicationWithOneRecipientFailed,
        PostedToOneRecipient,
        RejectedByOneRecipient,
        AcknowledgedByOneRecipient,
        AcceptedByOneRecipient,
        CompositeError,
        /// <summary>
        /// From here numbers differ from DeclarationStatusEnum: RejectedBySage is 19 here but 10
        /// there, so convert between the two by name, not by casting.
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
        NonConformantXslTransformation,
        RedirectTransfert,
        CanceledByEdiPartner,
        ErrorChecksum,
        PartlyRejected,
        InProgressWithAcceptance,
        NonConformantData,
        PostedThenClosed,
        InProgressWithErrors,
        PartnerConformant,
        RejectOrAnomaly
    }
}

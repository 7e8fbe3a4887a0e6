/*
 * Holds the status of a declaration for one recipient and facility as a framework object, with
 * columns reached through its factory's properties, like EdiDeclarationObject. A new detail goes
 * through the same InitNewObject as a declaration but gets no creation stamp. The link to its
 * declaration is the DeclarationSBMId column. ParentType, CreationDeclaration and SaveFolder read
 * through that declaration and fall back when there is none. The static status lists and the
 * period formatting here are also used by EdiDeclarationObject, so any change to them changes how
 * both kinds of object are classified and displayed.
 */
using System;
using System.Globalization;
using Bratania.Services.Declarations.Model.Declaration;
using Bratania.Services.Declarations.Protocol;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Bratania.Services.Declarations.Bizlog.Declaration
{
  /// <summary>
  /// EdiStatusDetailObject implements the Bizlog behavior of the class <c>EdiStatusDetailModel</c>:
  /// the status of a declaration for one recipient, stored in the table EdiStatusDetail.
  /// </summary>
  [Serializable]
  public class EdiStatusDetailObject : UbiBaseObject, EdiStatusDetail
  {
    #region "Factory"

    /// <summary>
    /// Factory associated to the type EdiStatusDetailObject.
    /// </summary>
    [Serializable]
    public sealed new class Factory : EdiStatusDetailModel
    {
      /// <summary>
      /// Passing typeof(EdiStatusDetailObject) makes the framework build this class for the model's
      /// rows, so the casts to Factory hold.
      /// </summary>
      public Factory(UbiBaseWorld world)
        : base(world, typeof(EdiStatusDetailObject), "EdiStatusDetail")
      {
      }
    }

    #endregion

    #region "Constructors"

    protected EdiStatusDetailObject(Factory factory, UbiMainManager mainManager)
      : base(factory, mainManager)
    {
      // Fills the mandatory columns with their empty values; unlike a declaration, a detail gets
      // no creation stamp.
      EdiDeclarationObject.InitNewObject(this);
    }

    #endregion

    #region "Accessors"

    private Factory StatusDetailFactory
    {
      get { return (Factory)GetFactory(); }
    }

    public Guid InstanceId
    {
      get { return (Guid)GetPropertyValue(StatusDetailFactory.InstanceIdProperty); }
    }

    public string DeclarationId
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.DeclarationIdProperty); }
      set { SetPropertyValue(StatusDetailFactory.DeclarationIdProperty, value); }
    }
    public string TaxDebtorName
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.TaxDebtorNameProperty); }
      set { SetPropertyValue(StatusDetailFactory.TaxDebtorNameProperty, value); }
    }
    public string TaxDebtorId
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.TaxDebtorIdProperty); }
      set { SetPropertyValue(StatusDetailFactory.TaxDebtorIdProperty, value); }
    }
    public string RecipientName
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.RecipientNameProperty); }
      set { SetPropertyValue(StatusDetailFactory.RecipientNameProperty, value); }
    }
    public string RecipientId
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.RecipientIdProperty); }
      set { SetPropertyValue(StatusDetailFactory.RecipientIdProperty, value); }
    }
    public string FacilityName
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.FacilityNameProperty); }
      set { SetPropertyValue(StatusDetailFactory.FacilityNameProperty, value); }
    }
    public string FacilityId
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.FacilityIdProperty); }
      set { SetPropertyValue(StatusDetailFactory.FacilityIdProperty, value); }
    }
    public bool IsFinalStatus
    {
      get { return (bool)GetPropertyValue(StatusDetailFactory.IsFinalStatusProperty); }
      set { SetPropertyValue(StatusDetailFactory.IsFinalStatusProperty, value); }
    }
    public UbiTimestamp LastModificationStamp
    {
      get { return (UbiTimestamp)GetPropertyValue(StatusDetailFactory.LastModificationStampProperty); }
      set { SetPropertyValue(StatusDetailFactory.LastModificationStampProperty, value); }
    }
    public DeclarationBizlogStatusEnum Status
    {
      get { return (DeclarationBizlogStatusEnum)GetPropertyValue(StatusDetailFactory.StatusProperty); }
      set { SetPropertyValue(StatusDetailFactory.StatusProperty, value); }
    }
    public string StatusName
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.StatusNameProperty); }
      set { SetPropertyValue(StatusDetailFactory.StatusNameProperty, value); }
    }
    public string DeclarationSBMId
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.DeclarationSBMIdProperty); }
      set { SetPropertyValue(StatusDetailFactory.DeclarationSBMIdProperty, value); }
    }
    public UbiDate PeriodBegin
    {
      get { return (UbiDate)GetPropertyValue(StatusDetailFactory.PeriodBeginProperty); }
      set { SetPropertyValue(StatusDetailFactory.PeriodBeginProperty, value); }
    }
    public UbiDate PeriodEnd
    {
      get { return (UbiDate)GetPropertyValue(StatusDetailFactory.PeriodEndProperty); }
      set { SetPropertyValue(StatusDetailFactory.PeriodEndProperty, value); }
    }
    public int Periodicite
    {
      // Unboxing to int needs a value. If the column is mandatory, InitNewObject gives it 0.
      get { return (int)GetPropertyValue(StatusDetailFactory.PeriodiciteProperty); }
      set { SetPropertyValue(StatusDetailFactory.PeriodiciteProperty, value); }
    }
    public string Montant
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.MontantProperty); }
      set { SetPropertyValue(StatusDetailFactory.MontantProperty, value); }
    }
    public bool IsLinked
    {
      get { return (bool)GetPropertyValue(StatusDetailFactory.IsLinkedProperty); }
      set { SetPropertyValue(StatusDetailFactory.IsLinkedProperty, value); }
    }
    public bool IsArchive
    {
      get { return (bool)GetPropertyValue(StatusDetailFactory.IsArchiveProperty); }
      set { SetPropertyValue(StatusDetailFactory.IsArchiveProperty, value); }
    }
    public string TypeDocument
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.TypeDocumentProperty); }
      set { SetPropertyValue(StatusDetailFactory.TypeDocumentProperty, value); }
    }
    public string StatusId
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.StatusIdProperty); }
      set { SetPropertyValue(StatusDetailFactory.StatusIdProperty, value); }
    }
    public string Entreprise
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.EntrepriseProperty); }
      set { SetPropertyValue(StatusDetailFactory.EntrepriseProperty, value); }
    }
    public string Salaried
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.SalariedProperty); }
      set { SetPropertyValue(StatusDetailFactory.SalariedProperty, value); }
    }
    public string Matricule
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.MatriculeProperty); }
      set { SetPropertyValue(StatusDetailFactory.MatriculeProperty, value); }
    }
    public string NIR
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.NIRProperty); }
      set { SetPropertyValue(StatusDetailFactory.NIRProperty, value); }
    }
    public string Motif
    {
      get { return (string)GetPropertyValue(StatusDetailFactory.MotifProperty); }
      set { SetPropertyValue(StatusDetailFactory.MotifProperty, value); }
    }
    public UbiDate DateArret
    {
      get { return (UbiDate)GetPropertyValue(StatusDetailFactory.DateArretProperty); }
      set { SetPropertyValue(StatusDetailFactory.DateArretProperty, value); }
    }
    /// <summary>
    /// The declaration of the status; setting it links the status to the declaration's SBMId.
    /// </summary>
    public EdiDeclaration Declaration
    {
      // The getter reads the framework's declaration property, while the setter only writes
      // DeclarationSBMId, the key that ties the detail to its declaration.
      get { return (EdiDeclaration)GetPropertyValue(StatusDetailFactory.DeclarationProperty); }
      // Setting null clears DeclarationSBMId and so detaches the detail.
      set { DeclarationSBMId = value == null ? null : value.SBMId; }
    }

    public EdiDeclarationDeclarationTypeEnum ParentType
    {
      // Without a declaration, the type falls back to Unknown rather than failing.
      get { return Declaration == null ? EdiDeclarationDeclarationTypeEnum.Unknown : Declaration.Type; }
    }

    public UbiTimestamp CreationDeclaration
    {
      // The creation stamp of the parent declaration, or null when the detail has none.
      get { return Declaration == null ? null : Declaration.CreationStamp; }
    }

    public string SaveFolder
    {
      // The folder is taken from the declaration, and is null when the detail has no declaration.
      get { return Declaration == null ? null : Declaration.SaveFolder; }
    }

    public string PeriodCalcule
    {
      // Uses the detail's own period columns, which can differ from the declaration's.
      get { return FormatPeriod(PeriodBegin, PeriodEnd); }
    }

    public bool IsClientStatus
    {
      // Compares Status only, as the declaration's IsClientStatus does.
      get { return Status == DeclarationBizlogStatusEnum.ReceivedBySBM; }
    }

    public bool IsEdiPortalStatus
    {
      get { return IsEdiPortal(Status); }
    }

    public bool IsErrorStatus
    {
      get { return IsError(Status); }
    }

    #endregion

    #region "Status rules shared with the declarations"

    /// <summary>
    /// The statuses given by the EDI portal and its partner while the declaration goes to its
    /// destination.
    /// </summary>
    internal static bool IsEdiPortal(DeclarationBizlogStatusEnum status)
    {
      // None of these seven statuses is in the error list, so IsEdiPortal and IsError are never
      // both true. ReceivedBySBM is in neither list.
      switch (status)
      {
        case DeclarationBizlogStatusEnum.AuthorizedBySage:
        case DeclarationBizlogStatusEnum.ReceivedByEdiPartner:
        case DeclarationBizlogStatusEnum.TransformedByEdiPartner:
        case DeclarationBizlogStatusEnum.VerifiedByEdiPartner:
        case DeclarationBizlogStatusEnum.PostedToDestination:
        case DeclarationBizlogStatusEnum.AcknowledgedByDestination:
        case DeclarationBizlogStatusEnum.AcceptedByDestination:
          return true;
      }
      return false;
    }

    /// <summary>
    /// The statuses of a declaration that failed: not sent, refused or not conformant.
    /// </summary>
    internal static bool IsError(DeclarationBizlogStatusEnum status)
    {
      // Eighteen statuses count as errors. Any status not listed, including new members added to
      // the enum later, counts as not an error.
      switch (status)
      {
        case DeclarationBizlogStatusEnum.SageSendError:
        case DeclarationBizlogStatusEnum.EdiPartnerSendError:
        case DeclarationBizlogStatusEnum.CommunicationWithOneRecipientFailed:
        case DeclarationBizlogStatusEnum.RejectedByOneRecipient:
        case DeclarationBizlogStatusEnum.CompositeError:
        case DeclarationBizlogStatusEnum.RejectedBySage:
        case DeclarationBizlogStatusEnum.NonConformantAuthorization:
        case DeclarationBizlogStatusEnum.TransformationFailed:
        case DeclarationBizlogStatusEnum.NonConformantEdi:
        case DeclarationBizlogStatusEnum.NonConformantFormat:
        case DeclarationBizlogStatusEnum.NonConformantVersion:
        case DeclarationBizlogStatusEnum.EdiRejectedByDestination:
        case DeclarationBizlogStatusEnum.UnexpectedDeclaration:
        case DeclarationBizlogStatusEnum.CommunicationWithDestinationFailed:
        case DeclarationBizlogStatusEnum.NonConformantXslTransformation:
        case DeclarationBizlogStatusEnum.CanceledByEdiPartner:
        case DeclarationBizlogStatusEnum.ErrorChecksum:
        case DeclarationBizlogStatusEnum.NonConformantData:
          return true;
      }
      return false;
    }

    /// <summary>
    /// A missing begin date gives an empty text whatever the end date, and a missing end date
    /// repeats the begin date.
    /// </summary>
    internal static string FormatPeriod(UbiDate begin, UbiDate end)
    {
      // This check lets the dates with a begin be formatted without a null test on begin.
      if (begin == null)
      {
        return string.Empty;
      }
      // "/" in a custom format is the current culture's date separator, so the text follows that
      // culture. For example, a begin on the 5th of March with no end gives "05/03/yyyy au
      // 05/03/yyyy", or "05.03.yyyy au 05.03.yyyy" under a culture that uses dots.
      return begin.DateTime.ToString("dd/MM/yyyy", CultureInfo.CurrentCulture) + " au " + (end ?? begin).DateTime.ToString("dd/MM/yyyy", CultureInfo.CurrentCulture);
    }

    #endregion
  }
}

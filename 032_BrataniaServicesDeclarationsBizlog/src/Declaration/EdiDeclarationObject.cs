/*
 * A filed declaration as a framework object. Every accessor reads or writes one column through a
 * property of its factory, so the values are held by the UbiBaseObject base, not by fields of this
 * class. A new object goes through InitNewObject, which EdiStatusDetailObject also calls, and then
 * gets its creation stamp. The status properties classify the single Status column, together with
 * the separate IsFinalStatus flag, using the status lists shared with EdiStatusDetailObject;
 * UpdateFinalStatus sets both columns together. Each Update method sets one or two columns, and
 * the document methods at the end throw NotSupportedException.
 */
using System;
using System.IO;
using Bratania.Services.Declarations.Model.Declaration;
using Bratania.Services.Declarations.Protocol;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Bratania.Services.Declarations.Bizlog.Declaration
{
  /// <summary>
  /// EdiDeclarationObject implements the Bizlog behavior of the class <c>EdiDeclarationModel</c>:
  /// a filed declaration, stored in the table EdiDeclaration, and its status details.
  /// </summary>
  [Serializable]
  public class EdiDeclarationObject : UbiBaseObject, EdiDeclaration
  {
    #region "Factory"

    /// <summary>
    /// Factory associated to the type EdiDeclarationObject.
    /// </summary>
    [Serializable]
    public sealed new class Factory : EdiDeclarationModel
    {
      /// <summary>
      /// Passing typeof(EdiDeclarationObject) makes the framework build this class, and not a plain
      /// base object, for rows of the model, so the casts to Factory below hold.
      /// </summary>
      public Factory(UbiBaseWorld world)
        : base(world, typeof(EdiDeclarationObject), "EdiDeclaration")
      {
      }
    }

    #endregion

    #region "Constructors"

    /// <summary>
    /// A new declaration gets its InstanceId and its creation stamp. Values read from the database
    /// replace them.
    /// </summary>
    protected EdiDeclarationObject(Factory factory, UbiMainManager mainManager)
      : base(factory, mainManager)
    {
      // Runs first so the mandatory columns already hold their empty values. CreationStamp is a
      // UbiTimestamp, a type InitNewObject does not fill, so it is set here instead.
      InitNewObject(this);
      CreationStamp = new UbiTimestamp();
    }

    /// <summary>
    /// Gives a new object of the declarations its InstanceId (FillDefaultValues), and its
    /// required values their empty value: false, an empty text, the first member of an enum.
    /// </summary>
    internal static void InitNewObject(UbiBaseObject obj)
    {
      // Runs before the loop so that any column given a default here is no longer null and the
      // loop skips it.
      obj.FillDefaultValues();
      // Only the column properties are visited, so computed values such as StatusDetails are left
      // alone.
      foreach (UbiProperty property in obj.GetFactory().ColumnProperties)
      {
        // A value already present is never overwritten, and optional columns stay null. Only a
        // mandatory column that is still null goes on to the type checks.
        if (!property.IsMandatory || obj.GetPropertyValue(property) != null)
        {
          continue;
        }
        // Unwraps a nullable domain type so that, for example, a bool? column is treated as bool
        // and gets false.
        Type type = Nullable.GetUnderlyingType(property.Domain.Type) ?? property.Domain.Type;
        // A mandatory column of any type other than bool, string, int or an enum, such as a Guid
        // or a UbiDate, stays null.
        if (type == typeof(bool))
        {
          obj.SetPropertyValue(property, false);
        }
        else if (type == typeof(string))
        {
          obj.SetPropertyValue(property, string.Empty);
        }
        else if (type == typeof(int))
        {
          obj.SetPropertyValue(property, 0);
        }
        else if (type.IsEnum)
        {
          // Enum.GetValues returns the values sorted by their numeric value, so index 0 is the
          // member with the lowest value.
          obj.SetPropertyValue(property, Enum.GetValues(type).GetValue(0));
        }
      }
    }

    #endregion

    #region "Accessors"

    /// <summary>
    /// The constructor only accepts this Factory, so the cast matches the factory the object was
    /// built with.
    /// </summary>
    private Factory DeclarationFactory
    {
      get { return (Factory)GetFactory(); }
    }

    public Guid InstanceId
    {
      // This property has no setter. The value comes from FillDefaultValues for a new object, or
      // from the stored row.
      get { return (Guid)GetPropertyValue(DeclarationFactory.InstanceIdProperty); }
    }

    public string SBMId
    {
      get { return (string)GetPropertyValue(DeclarationFactory.SBMIdProperty); }
      set { SetPropertyValue(DeclarationFactory.SBMIdProperty, value); }
    }
    public EdiDeclarationDeclarationTypeEnum Type
    {
      get { return (EdiDeclarationDeclarationTypeEnum)GetPropertyValue(DeclarationFactory.TypeProperty); }
      set { SetPropertyValue(DeclarationFactory.TypeProperty, value); }
    }
    public bool IsXmlFormat
    {
      // Unboxing to bool needs a value. For a mandatory column, InitNewObject supplies false when
      // nothing else does.
      get { return (bool)GetPropertyValue(DeclarationFactory.IsXmlFormatProperty); }
      set { SetPropertyValue(DeclarationFactory.IsXmlFormatProperty, value); }
    }
    public DeclarationBizlogStatusEnum Status
    {
      // Both the classification properties below and PreviousStatus read this column.
      get { return (DeclarationBizlogStatusEnum)GetPropertyValue(DeclarationFactory.StatusProperty); }
      set { SetPropertyValue(DeclarationFactory.StatusProperty, value); }
    }
    public string StatusName
    {
      get { return (string)GetPropertyValue(DeclarationFactory.StatusNameProperty); }
      set { SetPropertyValue(DeclarationFactory.StatusNameProperty, value); }
    }
    /// <summary>
    /// Kept apart from Status, so a status counts as final only when this flag says so, whatever
    /// its value.
    /// </summary>
    public bool IsFinalStatus
    {
      get { return (bool)GetPropertyValue(DeclarationFactory.IsFinalStatusProperty); }
      set { SetPropertyValue(DeclarationFactory.IsFinalStatusProperty, value); }
    }
    public string InformationUrl
    {
      get { return (string)GetPropertyValue(DeclarationFactory.InformationUrlProperty); }
      set { SetPropertyValue(DeclarationFactory.InformationUrlProperty, value); }
    }
    public UbiTimestamp CreationStamp
    {
      get { return (UbiTimestamp)GetPropertyValue(DeclarationFactory.CreationStampProperty); }
      set { SetPropertyValue(DeclarationFactory.CreationStampProperty, value); }
    }
    public UbiTimestamp LastModificationStamp
    {
      get { return (UbiTimestamp)GetPropertyValue(DeclarationFactory.LastModificationStampProperty); }
      set { SetPropertyValue(DeclarationFactory.LastModificationStampProperty, value); }
    }
    public UbiDate PeriodBegin
    {
      get { return (UbiDate)GetPropertyValue(DeclarationFactory.PeriodBeginProperty); }
      set { SetPropertyValue(DeclarationFactory.PeriodBeginProperty, value); }
    }
    public UbiDate PeriodEnd
    {
      get { return (UbiDate)GetPropertyValue(DeclarationFactory.PeriodEndProperty); }
      set { SetPropertyValue(DeclarationFactory.PeriodEndProperty, value); }
    }
    public string Origine
    {
      get { return (string)GetPropertyValue(DeclarationFactory.OrigineProperty); }
      set { SetPropertyValue(DeclarationFactory.OrigineProperty, value); }
    }
    public string Destination
    {
      get { return (string)GetPropertyValue(DeclarationFactory.DestinationProperty); }
      set { SetPropertyValue(DeclarationFactory.DestinationProperty, value); }
    }
    public string TaxDebtorName
    {
      get { return (string)GetPropertyValue(DeclarationFactory.TaxDebtorNameProperty); }
      set { SetPropertyValue(DeclarationFactory.TaxDebtorNameProperty, value); }
    }
    public string TaxDebtorId
    {
      get { return (string)GetPropertyValue(DeclarationFactory.TaxDebtorIdProperty); }
      set { SetPropertyValue(DeclarationFactory.TaxDebtorIdProperty, value); }
    }
    public string ProductId
    {
      get { return (string)GetPropertyValue(DeclarationFactory.ProductIdProperty); }
      set { SetPropertyValue(DeclarationFactory.ProductIdProperty, value); }
    }
    public string ProductName
    {
      get { return (string)GetPropertyValue(DeclarationFactory.ProductNameProperty); }
      set { SetPropertyValue(DeclarationFactory.ProductNameProperty, value); }
    }
    public string PortalName
    {
      get { return (string)GetPropertyValue(DeclarationFactory.PortalNameProperty); }
      set { SetPropertyValue(DeclarationFactory.PortalNameProperty, value); }
    }
    public Bratania.Shell.Kernel.ServiceOpCoCodeEnum OpCoCode
    {
      get { return (Bratania.Shell.Kernel.ServiceOpCoCodeEnum)GetPropertyValue(DeclarationFactory.OpCoCodeProperty); }
      set { SetPropertyValue(DeclarationFactory.OpCoCodeProperty, value); }
    }
    public string Version
    {
      get { return (string)GetPropertyValue(DeclarationFactory.VersionProperty); }
      set { SetPropertyValue(DeclarationFactory.VersionProperty, value); }
    }
    public string SerialNumber
    {
      get { return (string)GetPropertyValue(DeclarationFactory.SerialNumberProperty); }
      set { SetPropertyValue(DeclarationFactory.SerialNumberProperty, value); }
    }
    public string Description
    {
      get { return (string)GetPropertyValue(DeclarationFactory.DescriptionProperty); }
      set { SetPropertyValue(DeclarationFactory.DescriptionProperty, value); }
    }
    public string Comment
    {
      get { return (string)GetPropertyValue(DeclarationFactory.CommentProperty); }
      set { SetPropertyValue(DeclarationFactory.CommentProperty, value); }
    }
    public string NotificationEmail
    {
      get { return (string)GetPropertyValue(DeclarationFactory.NotificationEmailProperty); }
      set { SetPropertyValue(DeclarationFactory.NotificationEmailProperty, value); }
    }
    public bool FileResponse
    {
      get { return (bool)GetPropertyValue(DeclarationFactory.FileResponseProperty); }
      set { SetPropertyValue(DeclarationFactory.FileResponseProperty, value); }
    }
    public bool IsArchive
    {
      get { return (bool)GetPropertyValue(DeclarationFactory.IsArchiveProperty); }
      set { SetPropertyValue(DeclarationFactory.IsArchiveProperty, value); }
    }
    public string AuthorizationSBMId
    {
      get { return (string)GetPropertyValue(DeclarationFactory.AuthorizationSBMIdProperty); }
      set { SetPropertyValue(DeclarationFactory.AuthorizationSBMIdProperty, value); }
    }
    public string TraductEdiFileName
    {
      get { return (string)GetPropertyValue(DeclarationFactory.TraductEdiFileNameProperty); }
      set { SetPropertyValue(DeclarationFactory.TraductEdiFileNameProperty, value); }
    }
    public string SaveFolder
    {
      get { return (string)GetPropertyValue(DeclarationFactory.SaveFolderProperty); }
      set { SetPropertyValue(DeclarationFactory.SaveFolderProperty, value); }
    }
    public bool IsFromImport
    {
      get { return (bool)GetPropertyValue(DeclarationFactory.IsFromImportProperty); }
      set { SetPropertyValue(DeclarationFactory.IsFromImportProperty, value); }
    }
    public bool IsTest
    {
      get { return (bool)GetPropertyValue(DeclarationFactory.IsTestProperty); }
      set { SetPropertyValue(DeclarationFactory.IsTestProperty, value); }
    }
    public string ChecksumDeclaration
    {
      get { return (string)GetPropertyValue(DeclarationFactory.ChecksumDeclarationProperty); }
      set { SetPropertyValue(DeclarationFactory.ChecksumDeclarationProperty, value); }
    }
    public string RefDossier
    {
      get { return (string)GetPropertyValue(DeclarationFactory.RefDossierProperty); }
      set { SetPropertyValue(DeclarationFactory.RefDossierProperty, value); }
    }
    public bool IsSendBack
    {
      get { return (bool)GetPropertyValue(DeclarationFactory.IsSendBackProperty); }
      set { SetPropertyValue(DeclarationFactory.IsSendBackProperty, value); }
    }
    public bool IsCSV
    {
      get { return (bool)GetPropertyValue(DeclarationFactory.IsCSVProperty); }
      set { SetPropertyValue(DeclarationFactory.IsCSVProperty, value); }
    }
    public EdiDeclarationNatureEnum Nature
    {
      get { return (EdiDeclarationNatureEnum)GetPropertyValue(DeclarationFactory.NatureProperty); }
      set { SetPropertyValue(DeclarationFactory.NatureProperty, value); }
    }
    public string Establishment
    {
      get { return (string)GetPropertyValue(DeclarationFactory.EstablishmentProperty); }
      set { SetPropertyValue(DeclarationFactory.EstablishmentProperty, value); }
    }
    public EdiDeclarationTypeEnum TypeDeclaration
    {
      get { return (EdiDeclarationTypeEnum)GetPropertyValue(DeclarationFactory.TypeDeclarationProperty); }
      set { SetPropertyValue(DeclarationFactory.TypeDeclarationProperty, value); }
    }
    public bool SendToFrontal
    {
      get { return (bool)GetPropertyValue(DeclarationFactory.SendToFrontalProperty); }
      set { SetPropertyValue(DeclarationFactory.SendToFrontalProperty, value); }
    }
    public string IdAzure
    {
      get { return (string)GetPropertyValue(DeclarationFactory.IdAzureProperty); }
      set { SetPropertyValue(DeclarationFactory.IdAzureProperty, value); }
    }
    public string ShownId
    {
      get { return (string)GetPropertyValue(DeclarationFactory.ShownIdProperty); }
      set { SetPropertyValue(DeclarationFactory.ShownIdProperty, value); }
    }
    /// <summary>
    /// The status details of the declaration (EdiStatusDetail.ByDeclaration on its SBMId).
    /// </summary>
    public UbiList<EdiStatusDetail> StatusDetails
    {
      // The list is supplied by the framework through the factory property; this class only casts
      // it.
      get { return (UbiList<EdiStatusDetail>)GetPropertyValue(DeclarationFactory.StatusDetailsProperty); }
    }

    public bool HasStatusDetails
    {
      // Reads the list again on each call, and is false for a declaration with no status details.
      get { return StatusDetails.Count > 0; }
    }

    /// <summary>
    /// "dd/MM/yyyy au dd/MM/yyyy"; a missing end reuses the begin date, no begin gives an empty text.
    /// </summary>
    public string PeriodCalcule
    {
      // Uses the same formatting as a status detail, so a declaration and its details show the
      // same period text.
      get { return EdiStatusDetailObject.FormatPeriod(PeriodBegin, PeriodEnd); }
    }

    #endregion

    #region "Status classification"

    public bool IsErrorStatus
    {
      // Shares the error list with EdiStatusDetailObject, so a declaration and a detail with the
      // same status get the same answer.
      get { return EdiStatusDetailObject.IsError(Status); }
    }

    /// <summary>
    /// The declaration has not left the product yet.
    /// </summary>
    public bool IsClientStatus
    {
      // Compares Status only; IsFinalStatus plays no part here.
      get { return Status == DeclarationBizlogStatusEnum.ReceivedBySBM; }
    }

    /// <summary>
    /// The statuses of a declaration sent to several recipients.
    /// </summary>
    public bool IsCompositeStatus
    {
      get
      {
        // CommunicationWithOneRecipientFailed, RejectedByOneRecipient and CompositeError are also
        // error statuses, so one status can be both composite and an error.
        switch (Status)
        {
          case DeclarationBizlogStatusEnum.InProgress:
          case DeclarationBizlogStatusEnum.AcceptedByAllRecipients:
          case DeclarationBizlogStatusEnum.CommunicationWithOneRecipientFailed:
          case DeclarationBizlogStatusEnum.PostedToOneRecipient:
          case DeclarationBizlogStatusEnum.RejectedByOneRecipient:
          case DeclarationBizlogStatusEnum.AcknowledgedByOneRecipient:
          case DeclarationBizlogStatusEnum.AcceptedByOneRecipient:
          case DeclarationBizlogStatusEnum.CompositeError:
            return true;
        }
        return false;
      }
    }

    public bool IsSendErrorStatus
    {
      get
      {
        // All three of these statuses are also in the error list, so every send error is an error
        // status too.
        return Status == DeclarationBizlogStatusEnum.SageSendError
          || Status == DeclarationBizlogStatusEnum.EdiPartnerSendError
          || Status == DeclarationBizlogStatusEnum.CommunicationWithDestinationFailed;
      }
    }

    public bool IsDestinationStatus
    {
      get
      {
        // The first three cases also count as EDI portal statuses. EdiRejectedByDestination counts
        // as an error status instead.
        switch (Status)
        {
          case DeclarationBizlogStatusEnum.PostedToDestination:
          case DeclarationBizlogStatusEnum.AcknowledgedByDestination:
          case DeclarationBizlogStatusEnum.AcceptedByDestination:
          case DeclarationBizlogStatusEnum.EdiRejectedByDestination:
            return true;
        }
        return false;
      }
    }

    public bool IsRescueStatus
    {
      get { return Status == DeclarationBizlogStatusEnum.Rescue; }
    }

    public bool IsRedirectTransfertStatus
    {
      get { return Status == DeclarationBizlogStatusEnum.RedirectTransfert; }
    }

    /// <summary>
    /// No status of the declarations' enum comes from the EvleRa portal.
    /// </summary>
    public bool IsEvleRaStatus
    {
      get { return false; }
    }

    public bool IsEdiPortalStatus
    {
      get { return EdiStatusDetailObject.IsEdiPortal(Status); }
    }

    public bool IsGoodStatusForArchiveSavePurge
    {
      // Archiving and purging depend only on the final flag, not on which status is final.
      get { return IsFinalStatus; }
    }

    public bool IsFinalStatusOther
    {
      // For example, a final AcceptedByDestination gives true, while a final RejectedBySage gives
      // false because it is an error status.
      get { return IsFinalStatus && !IsErrorStatus; }
    }

    public bool IsStatusTimer
    {
      // For example, a non-final InProgress gives true, while ReceivedBySBM gives false even when
      // it is not final.
      get { return !IsFinalStatus && !IsClientStatus; }
    }

    public bool IsDeletable
    {
      // This is the exact opposite of IsStatusTimer: a declaration is deletable precisely when no
      // status timer applies.
      get { return IsFinalStatus || IsClientStatus; }
    }

    public DeclarationBizlogStatusEnum PreviousStatus
    {
      // Reads the same column as Status, so it always equals the current status.
      get { return Status; }
    }

    #endregion

    #region "Others"

    /// <summary>
    /// Searches only this declaration's own details. EdiDeclarationManagerObject.GetStatusDetail
    /// looks up the same seven values in the main manager's cache instead.
    /// </summary>
    public EdiStatusDetail GetFromStatusDetails(string declarationId, string taxDebtorId, string recipientId, string facilityId, UbiDate periodBegin, UbiDate periodEnd, string statusId)
    {
      foreach (EdiStatusDetail detail in StatusDetails)
      {
        // The string == operator compares strings ordinally and treats two nulls as equal.
        // Object.Equals lets two null dates match, and otherwise falls back to UbiDate's own
        // equality. All seven values must agree.
        if (detail.DeclarationId == declarationId && detail.TaxDebtorId == taxDebtorId && detail.RecipientId == recipientId
          && detail.FacilityId == facilityId && Equals(detail.PeriodBegin, periodBegin) && Equals(detail.PeriodEnd, periodEnd) && detail.StatusId == statusId)
        {
          // Returns the first match in list order, so any later duplicate is never returned.
          return detail;
        }
      }
      // This is also the result for a declaration that has no status details.
      return null;
    }

    public void UpdateIsSendBack(bool value)
    {
      IsSendBack = value;
    }

    /// <summary>
    /// Sets both columns together, because the final, timer and deletable properties read them as a
    /// pair.
    /// </summary>
    public void UpdateFinalStatus(DeclarationBizlogStatusEnum status, bool isFinalStatus)
    {
      Status = status;
      IsFinalStatus = isFinalStatus;
    }

    public void UpdateDeclarationNotificationEmail(string EmailNot)
    {
      NotificationEmail = EmailNot;
    }

    public void UpdateDeclarationRefDossier(string refDossier, string fichierTraduit)
    {
      RefDossier = refDossier;
      TraductEdiFileName = fichierTraduit;
    }

    public void UpdateDeclarationAsTest(bool test)
    {
      IsTest = test;
    }

    /// <summary>
    /// Each edit string is converted separately. When the end date is null, PeriodCalcule reuses
    /// the begin date.
    /// </summary>
    public void UpdateDeclarationPeriode(string deb, string fin)
    {
      PeriodBegin = UbiDate.FromEditString(deb);
      PeriodEnd = UbiDate.FromEditString(fin);
    }

    /// <summary>
    /// The company name and its identifier go into the tax debtor columns.
    /// </summary>
    public void UpdateDeclarationSociete(string societe, string siren)
    {
      TaxDebtorName = societe;
      TaxDebtorId = siren;
    }

    public void UpdateDeclarationNature(EdiDeclarationNatureEnum nature)
    {
      Nature = nature;
    }

    public void UpdateDeclarationType(EdiDeclarationTypeEnum type)
    {
      TypeDeclaration = type;
    }

    public void UpdateDeclarationEstablishment(string establishment)
    {
      Establishment = establishment;
    }

    // The declaration documents (file, checksum, CSV, XSL view) belong to the sending jobs, which
    // are not part of the declarations desktop.
    public string GetDeclarationDocument(bool converted) { throw new NotSupportedException(); }
    public void SetDeclarationDocument(string declarationDoc) { throw new NotSupportedException(); }
    public string GetDeclarationDocumentFileName() { throw new NotSupportedException(); }
    public EdiDeclaration DuplicateDeclaration() { throw new NotSupportedException(); }
    public bool VerifyChecksumDocument() { throw new NotSupportedException(); }
    public void WriteChecksumDeclaration() { throw new NotSupportedException(); }
    public void CreateCSVFileFromDeclaration(string FileName) { throw new NotSupportedException(); }
    public bool TransformDeclarationTransformByXSLView(Stream outputFile, string style, string xmlDocFilename, EdiDeclarationDeclarationTypeEnum type) { throw new NotSupportedException(); }

    #endregion
  }
}

/*
 * Describes the columns, indexes and keys of the EdiDeclaration table for the Ubi model layer. The
 * constructor first passes world, type and name up to the base model with the label "Declaration".
 * It then creates the stored properties, the computed flag properties and one embedded collection,
 * builds indexes over those properties, makes SBMId a secondary key and links it to
 * EdiStatusDetail rows. It names the table last and runs the empty user hook. The remaining
 * overrides give the base class a collection typed as UbiList<EdiDeclaration>, a fixed
 * registration key and the resource manager for this model.
 */
using System;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Bratania.Services.Declarations.Model.Main;
using Valdera.Kernel.Collections;
using Bratania.Shell.Kernel;
using CmpEnum = Valdera.Kernel.Core.UbiString.Domain.CmpEnum;
using CharConstraintEnum = Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum;
using Bratania.Services.Declarations.Protocol;
using Valdera.Kernel.Expressions;
using System.Resources;
namespace Bratania.Services.Declarations.Model.Declaration
{
	/// <summary>Base Model corresponding to the EdiDeclaration Class.</summary>
	[Serializable]
	public abstract class EdiDeclarationModel : EdiDeclTransactableModel
	{

		/// <summary>
		/// Each readonly descriptor below is assigned exactly once, in the constructor body. That
		/// body runs only after the base constructor returns, so all of these fields are still null
		/// while the base constructor is running.
		/// </summary>
		public readonly UbiProperty SBMIdProperty;
		public readonly UbiProperty TypeProperty;
		public readonly UbiProperty IsXmlFormatProperty;
		public readonly UbiProperty StatusProperty;
		public readonly UbiProperty StatusNameProperty;
		public readonly UbiProperty IsFinalStatusProperty;
		public readonly UbiProperty InformationUrlProperty;
		public readonly UbiProperty CreationStampProperty;
		public readonly UbiProperty LastModificationStampProperty;
		public readonly UbiProperty PeriodBeginProperty;
		public readonly UbiProperty PeriodEndProperty;
		public readonly UbiProperty OrigineProperty;
		public readonly UbiProperty DestinationProperty;
		public readonly UbiProperty TaxDebtorNameProperty;
		public readonly UbiProperty TaxDebtorIdProperty;
		public readonly UbiProperty ProductIdProperty;
		public readonly UbiProperty ProductNameProperty;
		public readonly UbiProperty PortalNameProperty;
		public readonly UbiProperty OpCoCodeProperty;
		public readonly UbiProperty VersionProperty;
		public readonly UbiProperty SerialNumberProperty;
		public readonly UbiProperty DescriptionProperty;
		public readonly UbiProperty CommentProperty;
		public readonly UbiProperty NotificationEmailProperty;
		public readonly UbiProperty FileResponseProperty;
		public readonly UbiProperty IsArchiveProperty;
		public readonly UbiProperty AuthorizationSBMIdProperty;
		public readonly UbiProperty TraductEdiFileNameProperty;
		public readonly UbiProperty SaveFolderProperty;
		public readonly UbiProperty IsFromImportProperty;
		public readonly UbiProperty IsTestProperty;
		public readonly UbiProperty IsErrorStatusProperty;
		public readonly UbiProperty ChecksumDeclarationProperty;
		public readonly UbiProperty RefDossierProperty;
		public readonly UbiProperty IsSendBackProperty;
		public readonly UbiProperty IsCSVProperty;
		public readonly UbiProperty IsDeletableProperty;
		public readonly UbiProperty IsClientStatusProperty;
		public readonly UbiProperty IsCompositeStatusProperty;
		public readonly UbiProperty IsSendErrorStatusProperty;
		public readonly UbiProperty IsDestinationStatusProperty;
		public readonly UbiProperty IsRescueStatusProperty;
		public readonly UbiProperty IsRedirectTransfertStatusProperty;
		public readonly UbiProperty IsEvleRaStatusProperty;
		public readonly UbiProperty IsEdiPortalStatusProperty;
		public readonly UbiProperty IsGoodStatusForArchiveSavePurgeProperty;
		public readonly UbiProperty IsFinalStatusOtherProperty;
		public readonly UbiProperty IsStatusTimerProperty;
		public readonly UbiProperty PreviousStatusProperty;
		public readonly UbiProperty NatureProperty;
		public readonly UbiProperty EstablishmentProperty;
		public readonly UbiProperty TypeDeclarationProperty;
		public readonly UbiProperty SendToFrontalProperty;
		public readonly UbiProperty IdAzureProperty;
		public readonly UbiProperty ShownIdProperty;
		public readonly UbiProperty StatusDetailsProperty;
		/// <summary>
		/// Index descriptors take arrays of the property descriptors above. They are built after
		/// every property in the constructor because a property that is not yet assigned would
		/// enter the array as null.
		/// </summary>
		public readonly UbiIndex IdxTypeIndex;
		public readonly UbiIndex KeyDecAuthorizationIndex;
		public readonly UbiIndex IdxRefDossierIndex;
		public readonly UbiIndex IdxRefDossierIsFinalIndex;
		public readonly UbiIndex IdxRefDossierIsFinalIsSendBackIndex;
		public readonly UbiIndex IdxRefDossierIsFinalIsArchiveIndex;
		public readonly UbiIndex IdxRefDossierIsFinalIsSendBackIsArchiveIndex;
		public readonly UbiIndex IdxRefDossierIsArchiveIndex;
		public readonly UbiIndex IdxShownIdIndex;
		
		/// <summary>
		/// Empty hook, called as the last step of the constructor. By then all properties, indexes,
		/// the secondary key, the reference thunk and TableName are already set.
		/// </summary>
		void ConstructorUserCode()
		{
		}

		/// <summary>
		/// Protected because the class is abstract, so only derived models call it. The order of
		/// the steps below matters: properties first, then the indexes and the key that use them,
		/// then the reference on SBMId, then TableName.
		/// </summary>
		protected EdiDeclarationModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"Declaration" )
		{
#pragma warning disable 162
			// property initializations
			SBMIdProperty = new UbiProperty( this, "SBMId", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			// The default is set on the descriptor right after it is created, so a new record
			// starts with the text form of an empty Guid rather than no value. AuthorizationSBMId
			// below gets the same default.
			SBMIdProperty.DefaultValue = Guid.Empty.ToString();
			// Type uses UbiCSharpEnum.Domain.MakeDomain with false, as Nature and TypeDeclaration
			// do. Status instead uses UbiDomain.ForType, so the two kinds of enum domain are built
			// differently.
			TypeProperty = new UbiProperty( this, "Type", UbiCSharpEnum.Domain.MakeDomain( typeof(EdiDeclarationDeclarationTypeEnum ), false ), UbiProperty.Flags.NotNull );
			IsXmlFormatProperty = new UbiProperty( this, "IsXmlFormat", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			// Status and the computed PreviousStatus share the same DeclarationBizlogStatusEnum
			// domain, so their values are of one type and can be compared directly.
			StatusProperty = new UbiProperty( this, "Status", UbiDomain.ForType( typeof(DeclarationBizlogStatusEnum ) ), UbiProperty.Flags.NotNull );
			StatusNameProperty = new UbiProperty( this, "StatusName", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic ), UbiProperty.Flags.NotNull );
			IsFinalStatusProperty = new UbiProperty( this, "IsFinalStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			InformationUrlProperty = new UbiProperty( this, "InformationUrl", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			CreationStampProperty = new UbiProperty( this, "CreationStamp", UbiTimestamp.NotNullableDomain, UbiProperty.Flags.NotNull );
			LastModificationStampProperty = new UbiProperty( this, "LastModificationStamp", UbiTimestamp.DefaultDomain );
			PeriodBeginProperty = new UbiProperty( this, "PeriodBegin", UbiDate.DefaultDomain );
			PeriodEndProperty = new UbiProperty( this, "PeriodEnd", UbiDate.DefaultDomain );
			// Origine, Destination, ProductId, ProductName and Version use the three-argument
			// string domain plus NotNull. The optional text columns, such as TaxDebtorName, use
			// the five-argument form ending in false, true and carry no NotNull flag.
			OrigineProperty = new UbiProperty( this, "Origine", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic ), UbiProperty.Flags.NotNull );
			DestinationProperty = new UbiProperty( this, "Destination", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic ), UbiProperty.Flags.NotNull );
			TaxDebtorNameProperty = new UbiProperty( this, "TaxDebtorName", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			TaxDebtorIdProperty = new UbiProperty( this, "TaxDebtorId", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			ProductIdProperty = new UbiProperty( this, "ProductId", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic ), UbiProperty.Flags.NotNull );
			ProductNameProperty = new UbiProperty( this, "ProductName", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic ), UbiProperty.Flags.NotNull );
			PortalNameProperty = new UbiProperty( this, "PortalName", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			// OpCoCode is another enum-typed column, built through UbiDomain.ForType like Status
			// rather than through UbiCSharpEnum.
			OpCoCodeProperty = new UbiProperty( this, "OpCoCode", UbiDomain.ForType( typeof(ServiceOpCoCodeEnum ) ), UbiProperty.Flags.NotNull );
			VersionProperty = new UbiProperty( this, "Version", UbiString.Domain.Make( 10, CmpEnum.Ci, CharConstraintEnum.Basic ), UbiProperty.Flags.NotNull );
			SerialNumberProperty = new UbiProperty( this, "SerialNumber", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			DescriptionProperty = new UbiProperty( this, "Description", UbiString.Domain.Make( 100, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			CommentProperty = new UbiProperty( this, "Comment", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			NotificationEmailProperty = new UbiProperty( this, "NotificationEmail", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			FileResponseProperty = new UbiProperty( this, "FileResponse", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			// This overload passes the name twice. The same form is used for TraductEdiFileName,
			// SaveFolder, IsTest, ChecksumDeclaration, Nature, TypeDeclaration and ShownId, and
			// for no other property.
			IsArchiveProperty = new UbiProperty( this, "IsArchive", "IsArchive", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			AuthorizationSBMIdProperty = new UbiProperty( this, "AuthorizationSBMId", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			AuthorizationSBMIdProperty.DefaultValue = Guid.Empty.ToString();
			// TraductEdiFileName is the only string property built with CmpEnum.CS; every other
			// string domain in this model uses CmpEnum.Ci.
			TraductEdiFileNameProperty = new UbiProperty( this, "TraductEdiFileName", "TraductEdiFileName", UbiString.Domain.Make( 255, CmpEnum.CS, CharConstraintEnum.Basic, false, true ) );
			SaveFolderProperty = new UbiProperty( this, "SaveFolder", "SaveFolder", UbiString.Domain.Make( 255, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			IsFromImportProperty = new UbiProperty( this, "IsFromImport", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			IsTestProperty = new UbiProperty( this, "IsTest", "IsTest", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			// The computed pattern is ComputedProperty in the flags, followed at once by
			// SetIsResult on the new descriptor. It is repeated for thirteen boolean properties
			// and for PreviousStatus. No computation for them is defined in this class.
			// IsFinalStatus, by contrast, is declared without ComputedProperty.
			IsErrorStatusProperty = new UbiProperty( this, "IsErrorStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsErrorStatusProperty.SetIsResult();
			ChecksumDeclarationProperty = new UbiProperty( this, "ChecksumDeclaration", "ChecksumDeclaration", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			RefDossierProperty = new UbiProperty( this, "RefDossier", UbiString.Domain.Make( 50, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			IsSendBackProperty = new UbiProperty( this, "IsSendBack", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			IsCSVProperty = new UbiProperty( this, "IsCSV", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			IsDeletableProperty = new UbiProperty( this, "IsDeletable", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsDeletableProperty.SetIsResult();
			IsClientStatusProperty = new UbiProperty( this, "IsClientStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsClientStatusProperty.SetIsResult();
			IsCompositeStatusProperty = new UbiProperty( this, "IsCompositeStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsCompositeStatusProperty.SetIsResult();
			IsSendErrorStatusProperty = new UbiProperty( this, "IsSendErrorStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsSendErrorStatusProperty.SetIsResult();
			IsDestinationStatusProperty = new UbiProperty( this, "IsDestinationStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsDestinationStatusProperty.SetIsResult();
			IsRescueStatusProperty = new UbiProperty( this, "IsRescueStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsRescueStatusProperty.SetIsResult();
			IsRedirectTransfertStatusProperty = new UbiProperty( this, "IsRedirectTransfertStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsRedirectTransfertStatusProperty.SetIsResult();
			IsEvleRaStatusProperty = new UbiProperty( this, "IsEvleRaStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsEvleRaStatusProperty.SetIsResult();
			IsEdiPortalStatusProperty = new UbiProperty( this, "IsEdiPortalStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsEdiPortalStatusProperty.SetIsResult();
			IsGoodStatusForArchiveSavePurgeProperty = new UbiProperty( this, "IsGoodStatusForArchiveSavePurge", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsGoodStatusForArchiveSavePurgeProperty.SetIsResult();
			IsFinalStatusOtherProperty = new UbiProperty( this, "IsFinalStatusOther", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsFinalStatusOtherProperty.SetIsResult();
			IsStatusTimerProperty = new UbiProperty( this, "IsStatusTimer", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsStatusTimerProperty.SetIsResult();
			// PreviousStatus is the only computed property that is not boolean. It uses the same
			// enum domain as Status and is flagged NotNull like the computed booleans.
			PreviousStatusProperty = new UbiProperty( this, "PreviousStatus", UbiDomain.ForType( typeof(DeclarationBizlogStatusEnum ) ), UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			PreviousStatusProperty.SetIsResult();
			// Nature and TypeDeclaration are separate from Type and use their own enums,
			// EdiDeclarationNatureEnum and EdiDeclarationTypeEnum. All three are NotNull.
			NatureProperty = new UbiProperty( this, "Nature", "Nature", UbiCSharpEnum.Domain.MakeDomain( typeof(EdiDeclarationNatureEnum ), false ), UbiProperty.Flags.NotNull );
			EstablishmentProperty = new UbiProperty( this, "Establishment", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			TypeDeclarationProperty = new UbiProperty( this, "TypeDeclaration", "TypeDeclaration", UbiCSharpEnum.Domain.MakeDomain( typeof(EdiDeclarationTypeEnum ), false ), UbiProperty.Flags.NotNull );
			SendToFrontalProperty = new UbiProperty( this, "SendToFrontal", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			IdAzureProperty = new UbiProperty( this, "IdAzure", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic ), UbiProperty.Flags.NotNull );
			ShownIdProperty = new UbiProperty( this, "ShownId", "ShownId", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic ), UbiProperty.Flags.NotNull );
			// StatusDetails is an embedded collection described by a query string. It calls
			// EdiStatusDetail.ByDeclaration with this record's SBMId in the first position and *
			// in the other seven. Renaming SBMId means updating this string as well as the thunk
			// below.
			StatusDetailsProperty = new UbiProperty( this, "StatusDetails", UbiCollection.DefaultDomain, "EdiStatusDetail.ByDeclaration(SBMId,*,*,*,*,*,*,*)", UbiProperty.Flags.EmbeddedCollectionProperty );
			// Every index ends with the arguments "", true. The two booleans before them are
			// false, true for IdxType and the RefDossier indexes, false, false for
			// KeyDecAuthorization, and true, false only for IdxShownId.
			IdxTypeIndex = new UbiIndex( this, "IdxType", new UbiProperty[] { TypeProperty }, false, true, "", true );
			// KeyDecAuthorization covers only AuthorizationSBMId, the property that was given the
			// same empty-Guid default as SBMId.
			KeyDecAuthorizationIndex = new UbiIndex( this, "KeyDecAuthorization", new UbiProperty[] { AuthorizationSBMIdProperty }, false, false, "", true );
			IdxRefDossierIndex = new UbiIndex( this, "IdxRefDossier", new UbiProperty[] { RefDossierProperty }, false, true, "", true );
			// All five RefDossier indexes start with RefDossier. They then add columns from
			// IsFinalStatus, IsSendBack and IsArchive, always in that relative order. Example:
			// IdxRefDossierIsFinalIsSendBackIsArchive holds all four columns, while
			// IdxRefDossierIsArchive skips the middle two.
			IdxRefDossierIsFinalIndex = new UbiIndex( this, "IdxRefDossierIsFinal", new UbiProperty[] { RefDossierProperty, IsFinalStatusProperty }, false, true, "", true );
			IdxRefDossierIsFinalIsSendBackIndex = new UbiIndex( this, "IdxRefDossierIsFinalIsSendBack", new UbiProperty[] { RefDossierProperty, IsFinalStatusProperty, IsSendBackProperty }, false, true, "", true );
			IdxRefDossierIsFinalIsArchiveIndex = new UbiIndex( this, "IdxRefDossierIsFinalIsArchive", new UbiProperty[] { RefDossierProperty, IsFinalStatusProperty, IsArchiveProperty }, false, true, "", true );
			IdxRefDossierIsFinalIsSendBackIsArchiveIndex = new UbiIndex( this, "IdxRefDossierIsFinalIsSendBackIsArchive", new UbiProperty[] { RefDossierProperty, IsFinalStatusProperty, IsSendBackProperty, IsArchiveProperty }, false, true, "", true );
			IdxRefDossierIsArchiveIndex = new UbiIndex( this, "IdxRefDossierIsArchive", new UbiProperty[] { RefDossierProperty, IsArchiveProperty }, false, true, "", true );
			// IdxShownId is the only index built with true as its first boolean. It covers
			// ShownId, which is declared NotNull.
			IdxShownIdIndex = new UbiIndex( this, "IdxShownId", new UbiProperty[] { ShownIdProperty }, true, false, "", true );
			// SBMId is made a secondary key here, after its descriptor and default already exist.
			// It is also the value the StatusDetails query and the thunk below match on.
			MakeSecondaryKey( new UbiProperty[] { SBMIdProperty }, true );
			// Links SBMId to the DeclarationSBMId property of EdiStatusDetail through WorldObject.
			// Together with the StatusDetails query string, this ties status detail rows to a
			// declaration by the same identifier.
			SBMIdProperty.PropertyReferences = new UbiPropertyThunk[] { new UbiPropertyThunk( WorldObject, "EdiStatusDetail", "DeclarationSBMId" ) };
			// The table name is given as a literal and is set only after every property and index
			// exists. Renaming the class does not change it.
			TableName = "EdiDeclaration";
			ConstructorUserCode();
#pragma warning restore 162
		}

		/// <summary>
		/// Typed shortcut for callers. The cast throws InvalidCastException if base.NewCollection
		/// returns anything other than a UbiList&lt;EdiDeclaration&gt;, such as the list built by
		/// the override below.
		/// </summary>
		public UbiList<EdiDeclaration> NewCollection()
        { return (UbiList<EdiDeclaration>)base.NewCollection(); }

		/// <summary>
		/// Passes every argument through unchanged and adds this model as the owner, so collections
		/// created through the base class hold EdiDeclaration items.
		/// </summary>
		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<EdiDeclaration>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }
		
		/// <summary>
		/// The key is a fixed string naming EdiDeclaration's full type path. It will not follow a
		/// rename or namespace move of that class, so it must be edited by hand.
		/// </summary>
		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Declarations.Model.Declaration.EdiDeclaration"; }

		/// <summary>
		/// Returns the shared ResourceManager exposed by EdiDeclarationBaseStrings rather than
		/// creating a new one for each call.
		/// </summary>
		public override ResourceManager GetResourceManager()
		{ return EdiDeclarationBaseStrings.ResourceManager; }
	}
}

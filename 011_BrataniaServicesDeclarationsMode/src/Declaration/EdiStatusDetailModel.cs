/*
 * Defines the metadata of a declaration status record. The constructor registers thirty typed
 * properties on the model, then a seven-part secondary key and an eight-part ByDeclaration index
 * over some of them, and maps the model to the EdiStatusDetail table. The base constructor runs
 * first, so the InstanceId primary key of EdiDeclTransactableModel exists before any of these, and
 * every record carries both identities. Collections built by the model are typed lists of
 * EdiStatusDetail, and its texts come from the shared EdiDeclarationBaseStrings resources.
 */
using System;
using System.Resources;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Bratania.Services.Declarations.Model.Main;
using Bratania.Services.Declarations.Protocol;
using CmpEnum = Valdera.Kernel.Core.UbiString.Domain.CmpEnum;
using CharConstraintEnum = Valdera.Kernel.Core.UbiString.Domain.CharConstraintEnum;
namespace Bratania.Services.Declarations.Model.Declaration
{
	/// <summary>Base Model corresponding to the EdiStatusDetail Class: one recipient's status of a declaration.</summary>
	[Serializable]
	public abstract class EdiStatusDetailModel : EdiDeclTransactableModel
	{
		/// <summary>
		/// First of the seven secondary-key parts; the ByDeclaration index and the manager's
		/// seven-part lookup use the same order.
		/// </summary>
		public readonly UbiProperty DeclarationIdProperty;
		public readonly UbiProperty TaxDebtorNameProperty;
		public readonly UbiProperty TaxDebtorIdProperty;
		public readonly UbiProperty RecipientNameProperty;
		public readonly UbiProperty RecipientIdProperty;
		public readonly UbiProperty FacilityNameProperty;
		public readonly UbiProperty FacilityIdProperty;
		public readonly UbiProperty IsFinalStatusProperty;
		public readonly UbiProperty LastModificationStampProperty;
		/// <summary>
		/// Holds a DeclarationBizlogStatusEnum value; StatusName and StatusId are separate
		/// properties and are not derived from it here.
		/// </summary>
		public readonly UbiProperty StatusProperty;
		public readonly UbiProperty StatusNameProperty;
		/// <summary>
		/// Read by the Declaration property's lookup expression and leads the ByDeclaration index,
		/// so renaming it means editing that expression string too.
		/// </summary>
		public readonly UbiProperty DeclarationSBMIdProperty;
		public readonly UbiProperty PeriodBeginProperty;
		public readonly UbiProperty PeriodEndProperty;
		/// <summary>
		/// A non-null Int32, unlike the other period data, which are nullable dates.
		/// </summary>
		public readonly UbiProperty PeriodiciteProperty;
		public readonly UbiProperty MontantProperty;
		public readonly UbiProperty IsLinkedProperty;
		public readonly UbiProperty IsArchiveProperty;
		public readonly UbiProperty TypeDocumentProperty;
		public readonly UbiProperty StatusIdProperty;
		public readonly UbiProperty IsClientStatusProperty;
		public readonly UbiProperty IsEdiPortalStatusProperty;
		public readonly UbiProperty IsErrorStatusProperty;
		public readonly UbiProperty EntrepriseProperty;
		public readonly UbiProperty SalariedProperty;
		public readonly UbiProperty MatriculeProperty;
		public readonly UbiProperty NIRProperty;
		public readonly UbiProperty MotifProperty;
		public readonly UbiProperty DateArretProperty;
		public readonly UbiProperty DeclarationProperty;
		/// <summary>
		/// Built in the constructor after all the properties it lists, since it takes them as
		/// arguments.
		/// </summary>
		public readonly UbiIndex ByDeclarationIndex;

		/// <summary>
		/// Properties come first: the keys and the index take them as arguments.
		/// </summary>
		protected EdiStatusDetailModel( UbiBaseWorld world, Type type, String name )
		: base( world, type, name, @"StatusDetail" )
		{
			DeclarationIdProperty = new UbiProperty( this, "DeclarationId", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			TaxDebtorNameProperty = new UbiProperty( this, "TaxDebtorName", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			TaxDebtorIdProperty = new UbiProperty( this, "TaxDebtorId", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			RecipientNameProperty = new UbiProperty( this, "RecipientName", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			RecipientIdProperty = new UbiProperty( this, "RecipientId", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			FacilityNameProperty = new UbiProperty( this, "FacilityName", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			FacilityIdProperty = new UbiProperty( this, "FacilityId", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			// Non-null booleans such as this one need a value on every record, unlike the string
			// identifiers around them.
			IsFinalStatusProperty = new UbiProperty( this, "IsFinalStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			LastModificationStampProperty = new UbiProperty( this, "LastModificationStamp", UbiTimestamp.DefaultDomain );
			StatusProperty = new UbiProperty( this, "Status", UbiDomain.ForType( typeof(DeclarationBizlogStatusEnum ) ), UbiProperty.Flags.NotNull );
			// Unlike the other strings, this call to Make passes no trailing boolean arguments,
			// and the property is marked NotNull.
			StatusNameProperty = new UbiProperty( this, "StatusName", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic ), UbiProperty.Flags.NotNull );
			// SBMId of the declaration the status belongs to (EdiDeclaration.StatusDetails).
			DeclarationSBMIdProperty = new UbiProperty( this, "DeclarationSBMId", UbiString.Domain.Make( 64, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			PeriodBeginProperty = new UbiProperty( this, "PeriodBegin", UbiDate.DefaultDomain );
			PeriodEndProperty = new UbiProperty( this, "PeriodEnd", UbiDate.DefaultDomain );
			// Non-null, so every status record needs a periodicity value.
			PeriodiciteProperty = new UbiProperty( this, "Periodicite", UbiInteger.Int32Domain, UbiProperty.Flags.NotNull );
			MontantProperty = new UbiProperty( this, "Montant", UbiString.Domain.Make( 50, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			IsLinkedProperty = new UbiProperty( this, "IsLinked", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			IsArchiveProperty = new UbiProperty( this, "IsArchive", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull );
			TypeDocumentProperty = new UbiProperty( this, "TypeDocument", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			StatusIdProperty = new UbiProperty( this, "StatusId", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			// Flagged as computed, and SetIsResult is called on it right after it is built; the
			// two following flags repeat this pattern.
			IsClientStatusProperty = new UbiProperty( this, "IsClientStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsClientStatusProperty.SetIsResult();
			IsEdiPortalStatusProperty = new UbiProperty( this, "IsEdiPortalStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsEdiPortalStatusProperty.SetIsResult();
			IsErrorStatusProperty = new UbiProperty( this, "IsErrorStatus", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.ComputedProperty );
			IsErrorStatusProperty.SetIsResult();
			EntrepriseProperty = new UbiProperty( this, "Entreprise", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			SalariedProperty = new UbiProperty( this, "Salaried", UbiString.Domain.Make( 150, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			MatriculeProperty = new UbiProperty( this, "Matricule", UbiString.Domain.Make( 80, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			// Built with 15 as the first argument of Make, against 80 or 150 for the other
			// identifier and name strings.
			NIRProperty = new UbiProperty( this, "NIR", UbiString.Domain.Make( 15, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			MotifProperty = new UbiProperty( this, "Motif", UbiString.Domain.Make( 250, CmpEnum.Ci, CharConstraintEnum.Basic, false, true ) );
			// A nullable date, like PeriodBegin and PeriodEnd.
			DateArretProperty = new UbiProperty( this, "DateArret", UbiDate.DefaultDomain );
			// The declaration is found through its secondary key, SBMId.
			DeclarationProperty = new UbiProperty( this, "Declaration", UbiBaseObject.DefaultDomain, "EdiDeclaration.IdxSecondaryKey(DeclarationSBMId)" );
			// The seven parts that identify a status; the manager's "EdiStatusDetail.IdxSecondaryKey(*,*,*,*,*,*,*)" relies on them.
			MakeSecondaryKey( new UbiProperty[] { DeclarationIdProperty, TaxDebtorIdProperty, RecipientIdProperty, FacilityIdProperty, PeriodBeginProperty, PeriodEndProperty, StatusIdProperty }, true );
			// The statuses of a declaration: EdiDeclaration.StatusDetails gives SBMId and leaves the seven others free.
			ByDeclarationIndex = new UbiIndex( this, "ByDeclaration", new UbiProperty[] { DeclarationSBMIdProperty, DeclarationIdProperty, TaxDebtorIdProperty, RecipientIdProperty, FacilityIdProperty, PeriodBeginProperty, PeriodEndProperty, StatusIdProperty }, false, true, "", true );
			// The table name differs from the external name "StatusDetail" passed to the base
			// constructor.
			TableName = "EdiStatusDetail";
		}

		/// <summary>
		/// The cast to UbiList&lt;EdiStatusDetail&gt; matches the type the override below creates;
		/// any other collection type would make the cast throw InvalidCastException.
		/// </summary>
		public UbiList<EdiStatusDetail> NewCollection()
		{ return (UbiList<EdiStatusDetail>)base.NewCollection(); }

		/// <summary>
		/// Passes every argument through unchanged, with this model as the list's owner.
		/// </summary>
		public override UbiCollection NewCollection( Object[] contents, UbiExpression[] sortExpressions, Int32 sortBits, Object[] restrictingValues, Boolean readOnly )
		{ return new UbiList<EdiStatusDetail>( this, contents, sortExpressions, sortBits, restrictingValues, readOnly ); }

		/// <summary>
		/// A string literal, so renaming the EdiStatusDetail class or its namespace does not change
		/// this key.
		/// </summary>
		protected override String GetDefaultRegistrationKey()
		{ return @"Bratania.Services.Declarations.Model.Declaration.EdiStatusDetail"; }

		/// <summary>
		/// Returns the one ResourceManager held in a static field of EdiDeclarationBaseStrings,
		/// created on its first access and reused after that.
		/// </summary>
		public override ResourceManager GetResourceManager()
		{ return EdiDeclarationBaseStrings.ResourceManager; }
	}
}

/*
 * Defines column and index metadata for an abstract connection-history model. The constructor
 * first creates one UbiProperty per column, each with a value domain and flags. It then builds
 * three single-column indexes, points InstanceIdHistorique at IBkEEbicsTransactable.InstanceId,
 * sets the table name and enables system timestamps. The steps must run in that order, because
 * indexes and references need the property fields already assigned, and ConstructorUserCode runs
 * last. The remaining methods supply typed BkEHistoriqueConnexion lists, the entity's registration
 * key and the shared bank resource strings.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using System.Resources;
using Bratania.Services.BankEbics.Model.Main;


namespace Bratania.Services.BankEbics.Model.Bank
{
	/// <summary>
	/// Serializable model whose readonly property and index fields are each assigned once, in the
	/// constructor, and only read after that.
	/// </summary>
	[Serializable]
	public abstract class BkEHistoriqueConnexionModel : BkEEbicsTransactableModel
	{
		#region propriétés

		// instance du service
    public readonly UbiProperty InstanceIdServiceProperty;
    public readonly UbiProperty EtatTransfertProperty;
		// Instance de la session
    public readonly UbiProperty InstanceSessionProperty;
		// Libellé Erreur
    public readonly UbiProperty LibelleErreurProperty;
    /// <summary>
    /// Separate from the inherited ModificationStampProperty; this is the column that
    /// TimeStampIndex covers.
    /// </summary>
    public readonly UbiProperty LastModificationStampProperty;
		public readonly UbiProperty LibelleConnexionProperty;
		public readonly UbiProperty NomServiceProperty;
		public readonly UbiProperty NomBanqueProperty;
		public readonly UbiProperty NomSessionProperty;
		/// <summary>
		/// Nullable Guid that serves as the key both for the Sauvegarde lookup and for
		/// HistoriqueBySauvegardeIndex, and that is declared as referring to a transactable's
		/// InstanceId.
		/// </summary>
		public readonly UbiProperty InstanceIdHistoriqueProperty;
    public readonly UbiProperty FileNameProperty;
    public readonly UbiProperty OrderIdProperty;
    public readonly UbiProperty TestProperty;
    public readonly UbiProperty FromDateProperty;
    public readonly UbiProperty ToDateProperty;
    public readonly UbiProperty CommentaireProperty;
    /// <summary>
    /// The only property in this model flagged ReadOnly; it is also marked as a result, both
    /// through its flags and through SetIsResult.
    /// </summary>
    public readonly UbiProperty ModeProperty;
    public readonly UbiProperty IdCmdProperty;
    public readonly UbiProperty TransactionIdProperty;
		public readonly UbiProperty PartnerIDProperty;
		public readonly UbiProperty HostIDProperty;
		public readonly UbiProperty TypeFichierProperty;
		public readonly UbiProperty NonceProperty;
		public readonly UbiProperty DateProtocoleProperty;
		public readonly UbiProperty FileTempProperty;
		public readonly UbiProperty FileTempNameProperty;
		public readonly UbiProperty SignatureProperty;
		public readonly UbiProperty SauvegardeProperty;
    #endregion

		#region index

		public readonly UbiIndex TimeStampIndex;
		public readonly UbiIndex HistoriqueByCmdIndex;
		public readonly UbiIndex HistoriqueBySauvegardeIndex;
		
		#endregion

		#region constructeur
		/// <summary>
		/// Passes its arguments to the base model together with the fixed name HistoriqueConnexion,
		/// then fills every field declared above.
		/// </summary>
		protected BkEHistoriqueConnexionModel(UbiBaseWorld world, Type type, string name)
		: base(world, type, name, "HistoriqueConnexion")
		{

			// InstanceIdService uses the default Guid domain and is NotNull, while InstanceSession
			// and InstanceIdHistorique use the nullable Guid domain with no flag.
			InstanceIdServiceProperty = new UbiProperty(this, "InstanceIdService", UbiGuid.DefaultDomain, UbiProperty.Flags.NotNull);
			// The domain is built from the BkEEtatTransfert C# enum type, so the column holds
			// values of that enum.
			EtatTransfertProperty = new UbiProperty(this, "EtatTransfert", UbiCSharpEnum.Domain.MakeDomain(typeof(Bratania.Services.BankEbics.Model.Bank.BkEEtatTransfert), false), UbiProperty.Flags.NotNull);
			InstanceSessionProperty = new UbiProperty(this, "InstanceSession", UbiGuid.NullableDomain);
			// The first number passed to UbiString.Domain.Make sets each string column's size: 255
			// for messages, modes and file fields, 100 for names, 40 for IdCmd, 36 for PartnerID
			// and HostID, and 4 for OrderId.
			LibelleErreurProperty = new UbiProperty(this, "LibelleErreur", UbiString.Domain.Make(255, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.NotNull);
			LastModificationStampProperty = new UbiProperty(this, "LastModificationStamp", UbiTimestamp.NotNullableDomain, UbiProperty.Flags.NotNull);
			LibelleConnexionProperty = new UbiProperty(this, "LibelleConnexion", UbiString.Domain.Make(100, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.NotNull);
			NomServiceProperty = new UbiProperty(this, "NomService", UbiString.Domain.Make(100, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.NotNull);
			NomBanqueProperty = new UbiProperty(this, "NomBanque", UbiString.Domain.Make(100, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.NotNull);
			NomSessionProperty = new UbiProperty(this, "NomSession", UbiString.Domain.Make(100, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None, false, true));
			InstanceIdHistoriqueProperty = new UbiProperty(this, "InstanceIdHistorique", UbiGuid.NullableDomain);
      // String properties built with the extra (false, true) arguments to Make carry no NotNull
      // flag, unlike FileTemp and FileTempName further down.
      FileNameProperty = new UbiProperty(this, "FileName", UbiString.Domain.Make(255, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None, false, true));
      OrderIdProperty = new UbiProperty(this, "OrderId", UbiString.Domain.Make(4, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None, false, true));
      TestProperty = new UbiProperty(this, "Test", UbiBoolean.DefaultDomain, UbiProperty.Flags.NotNull);
      FromDateProperty = new UbiProperty(this, "FromDate", UbiTimestamp.DefaultDomain);
      ToDateProperty = new UbiProperty(this, "ToDate", UbiTimestamp.DefaultDomain);
      CommentaireProperty = new UbiProperty(this, "Commentaire", UbiString.Domain.Make(255, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None, false, true));
      ModeProperty = new UbiProperty(this, "Mode", UbiString.Domain.Make(255, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.None | UbiProperty.Flags.NotNull | UbiProperty.Flags.ReadOnly | UbiProperty.Flags.IsResult);
			ModeProperty.SetIsResult();
			// CreationStampProperty and ModificationStampProperty are not declared in this class,
			// so these lines assign fields inherited from the base model; both are NotNull
			// timestamps.
			CreationStampProperty = new UbiProperty(this, "CreationStamp", UbiTimestamp.NotNullableDomain, UbiProperty.Flags.NotNull);
			ModificationStampProperty = new UbiProperty(this, "ModificationStamp", UbiTimestamp.NotNullableDomain, UbiProperty.Flags.NotNull);
      IdCmdProperty = new UbiProperty(this, "IdCmd", UbiString.Domain.Make(40, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None, false, true));
      TransactionIdProperty = new UbiProperty(this, "TransactionId", UbiString.Domain.Make(255, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None, false, true));
			PartnerIDProperty = new UbiProperty(this, "PartnerID", UbiString.Domain.Make(36, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None, false, true));
			HostIDProperty = new UbiProperty(this, "HostID", UbiString.Domain.Make(36, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None, false, true));
			TypeFichierProperty = new UbiProperty(this, "TypeFichier", UbiString.Domain.Make(255, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.NotNull);
			NonceProperty = new UbiProperty(this, "Nonce", UbiString.Domain.Make(255, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None, false, true));
			DateProtocoleProperty = new UbiProperty(this, "DateProtocole", UbiTimestamp.DefaultDomain);
			FileTempProperty = new UbiProperty(this, "FileTemp", UbiString.Domain.Make(255, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.NotNull);
			FileTempNameProperty = new UbiProperty(this, "FileTempName", UbiString.Domain.Make(255, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.NotNull);
			// Holds a collection of BkESignature rows selected by evaluating SignatureTransfert
			// with this row's InstanceId.
			SignatureProperty = new UbiProperty(this, "Signature", UbiCollection.DefaultDomain, "BkESignature.SignatureTransfert(InstanceId)");
      // The domain names the BkESauvegarde type by its full name through a thunk rather than a
      // direct type reference; the object is found through BkESauvegarde's primary-key index using
      // InstanceIdHistorique.
      SauvegardeProperty = new UbiProperty(this, "Sauvegarde", new UbiDomainThunk("Bratania.Services.BankEbics.Model.Bank.BkESauvegarde"), "BkESauvegarde.IdxPrimaryKey(InstanceIdHistorique)", UbiProperty.Flags.IsResult);

      // Indexes come only after all properties, because each takes a property array; if built
      // earlier, that array would hold null fields. TimeStamp covers LastModificationStamp and
      // HistoriqueByCmd covers IdCmd.
      TimeStampIndex = new UbiIndex(this, "TimeStamp", new UbiProperty[] { LastModificationStampProperty }, false, true, "", true);
			HistoriqueByCmdIndex = new UbiIndex(this, "HistoriqueByCmd", new UbiProperty[] { IdCmdProperty }, false, true, "", true);
			// Uses the same column that the Sauvegarde property's IdxPrimaryKey expression reads.
			HistoriqueBySauvegardeIndex = new UbiIndex(this, "HistoriqueBySauvegarde", new UbiProperty[] { InstanceIdHistoriqueProperty }, false, true, "", true);
			// Must follow the creation of InstanceIdHistoriqueProperty, otherwise this assignment
			// throws NullReferenceException.
			InstanceIdHistoriqueProperty.PropertyReferences = new UbiPropertyThunk[] { new UbiPropertyThunk(base.WorldObject, "IBkEEbicsTransactable", "InstanceId") };
			TableName = "BkEHistoriqueConnexion";
			// Of the three models here, only this one sets SupportsSystemTimestamps, alongside its
			// own assignments of the inherited creation and modification stamps.
			SupportsSystemTimestamps = true;

      // Called last, so code placed in ConstructorUserCode sees every property, index and the
      // table name already set.
      ConstructorUserCode();
		}
		#endregion

		#region méthodes

		/// <summary>
		/// The cast succeeds when base.NewCollection() yields a
		/// UbiList&lt;BkEHistoriqueConnexion&gt;, which is what the override below builds; any
		/// other collection type makes it throw InvalidCastException.
		/// </summary>
		public UbiList<BkEHistoriqueConnexion> NewCollection()
		{
			return (UbiList<BkEHistoriqueConnexion>)base.NewCollection();
		}

		/// <summary>
		/// Creates the list with this model as owner and passes contents, sort expressions, sort
		/// bits, restricting values and the readOnly flag through unchanged.
		/// </summary>
		public override UbiCollection NewCollection
			(object[] contents, UbiExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			return new UbiList<BkEHistoriqueConnexion>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}

		/// <summary>
		/// The key is the full name of the entity class BkEHistoriqueConnexion, not of this model
		/// class.
		/// </summary>
		protected override string GetDefaultRegistrationKey()
		{
			return "Bratania.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion";
		}

    /// <summary>
    /// Shared with the session and session-service models, which return the same BkEBankBaseStrings
    /// manager.
    /// </summary>
    public override ResourceManager GetResourceManager()
    {
			return BkEBankBaseStrings.ResourceManager;
    }
		#endregion

		private void ConstructorUserCode()
		{
		}
	}
}

/*
 * Holds the metadata of an abstract link model that joins one bank service to one session. Two
 * NotNull Guid columns hold the keys, an Int32 Indice is stored with them, and two object
 * properties resolve each key through the primary-key index of BkEServiceBank or BkESession. One
 * index per key column lets rows be fetched by service or by session. The session index is the one
 * that BkESessionModel's SessionService collection calls. Both key columns also declare a
 * reference to IBkEEbicsTransactable.InstanceId.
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
	[Serializable]
	public abstract class BkESessionServiceModel : BkEEbicsTransactableModel
	{
		#region propriétés

    public readonly UbiProperty InstanceServiceProperty;
    public readonly UbiProperty InstanceSessionProperty;
    public readonly UbiProperty IndiceProperty;
    public readonly UbiProperty ServiceBankProperty;
    public readonly UbiProperty SessionProperty;
    #endregion

		#region index

		public readonly UbiIndex GetByIndexSessionServiceServiceIndex;
		public readonly UbiIndex GetByIndexSessionServiceSessionIndex;
		
		#endregion

		#region constructeur
		protected BkESessionServiceModel(UbiBaseWorld world, Type type, string name)
		: base(world, type, name, "SessionService")
		{

			InstanceServiceProperty = new UbiProperty(this, "InstanceService", UbiGuid.DefaultDomain, UbiProperty.Flags.NotNull);
			InstanceSessionProperty = new UbiProperty(this, "InstanceSession", UbiGuid.DefaultDomain, UbiProperty.Flags.NotNull);
			IndiceProperty = new UbiProperty(this, "Indice", UbiInteger.Int32Domain, UbiProperty.Flags.NotNull);
			// Resolves InstanceService to a BkEServiceBank object through IdxPrimaryKey, and like
			// the key it reads, it is flagged NotNull.
			ServiceBankProperty = new UbiProperty(this, "ServiceBank", UbiBaseObject.DefaultDomain, "BkEServiceBank.IdxPrimaryKey(InstanceService)", UbiProperty.Flags.NotNull);
			SessionProperty = new UbiProperty(this, "Session", UbiBaseObject.DefaultDomain, "BkESession.IdxPrimaryKey(InstanceSession)", UbiProperty.Flags.NotNull);

			// Built after the key properties they list, with the same argument pattern as the
			// history model's indexes; the second one is the name the session model's
			// SessionService expression uses.
			GetByIndexSessionServiceServiceIndex = new UbiIndex(this, "GetByIndexSessionServiceService", new UbiProperty[] { InstanceServiceProperty }, false, true, "", true);
			GetByIndexSessionServiceSessionIndex = new UbiIndex(this, "GetByIndexSessionServiceSession", new UbiProperty[] { InstanceSessionProperty }, false, true, "", true);
			// Each key column gets its own one-element thunk array, set only after its property
			// exists.
			InstanceServiceProperty.PropertyReferences = new UbiPropertyThunk[] { new UbiPropertyThunk(base.WorldObject, "IBkEEbicsTransactable", "InstanceId") };
			InstanceSessionProperty.PropertyReferences = new UbiPropertyThunk[] { new UbiPropertyThunk(base.WorldObject, "IBkEEbicsTransactable", "InstanceId") };
			TableName = "BkESessionService";

      ConstructorUserCode();
		}
		#endregion

		#region méthodes

		public UbiList<BkESessionService> NewCollection()
		{
			return (UbiList<BkESessionService>)base.NewCollection();
		}

		public override UbiCollection NewCollection
			(object[] contents, UbiExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			return new UbiList<BkESessionService>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}

		protected override string GetDefaultRegistrationKey()
		{
			return "Bratania.Services.BankEbics.Model.Bank.BkESessionService";
		}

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

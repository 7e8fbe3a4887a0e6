/*
 * Sets out the metadata of an abstract session model. The constructor creates four NotNull
 * columns: the session name, an Int32 attempt count, and start and end times in the UbiTime
 * domain. It adds a SessionService collection and sets the table name. SessionService evaluates
 * BkESessionService.GetByIndexSessionServiceSession with this session's InstanceId; that is the
 * index BkESessionServiceModel builds over its InstanceSession column, so renaming either side
 * breaks the link. The methods return typed BkESession lists, the entity's registration key and
 * the shared bank strings.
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
	public abstract class BkESessionModel : BkEEbicsTransactableModel
	{
		#region propriétés

		// Nom de la session
    public readonly UbiProperty NomSessionProperty;
		// Nombre de tentative
    public readonly UbiProperty NbTentativeProperty;
		// Heure de début de la session
    public readonly UbiProperty HeureDebProperty;
		// Heure de fin de la session
    public readonly UbiProperty HeureFinProperty;
    public readonly UbiProperty SessionServiceProperty;
    #endregion

		#region constructeur
		protected BkESessionModel(UbiBaseWorld world, Type type, string name)
		: base(world, type, name, "Session")
		{

			NomSessionProperty = new UbiProperty(this, "NomSession", UbiString.Domain.Make(100, UbiString.Domain.CmpEnum.TerminalSensitive, UbiString.Domain.CharConstraintEnum.None), UbiProperty.Flags.NotNull);
			NbTentativeProperty = new UbiProperty(this, "NbTentative", UbiInteger.Int32Domain, UbiProperty.Flags.NotNull);
			HeureDebProperty = new UbiProperty(this, "HeureDeb", UbiTime.DefaultDomain, UbiProperty.Flags.NotNull);
			HeureFinProperty = new UbiProperty(this, "HeureFin", UbiTime.DefaultDomain, UbiProperty.Flags.NotNull);
      // Flagged HasAccessor; this model declares no index of its own, since the lookup runs on the
      // session-service side.
      SessionServiceProperty = new UbiProperty(this, "SessionService", UbiCollection.DefaultDomain, "BkESessionService.GetByIndexSessionServiceSession(InstanceId)", UbiProperty.Flags.HasAccessor);
			TableName = "BkESession";

      ConstructorUserCode();
		}
		#endregion

		#region méthodes

		/// <summary>
		/// As in the other models, the cast holds because the override below creates a
		/// UbiList&lt;BkESession&gt;.
		/// </summary>
		public UbiList<BkESession> NewCollection()
		{
			return (UbiList<BkESession>)base.NewCollection();
		}

		public override UbiCollection NewCollection
			(object[] contents, UbiExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			return new UbiList<BkESession>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}

		protected override string GetDefaultRegistrationKey()
		{
			return "Bratania.Services.BankEbics.Model.Bank.BkESession";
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

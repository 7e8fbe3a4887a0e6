/*
 * Defines the calls EbicsAdaptor exposes. Its implementation sends each call to the remote agent,
 * reconnecting first when needed. The three Create methods are the exception: they build empty
 * protocol objects locally. The fixed Guid gives the interface a stable COM identity.
 */
using Bratania.Services.BankEbics.Protocol;
using Bratania.Shell.Adaptor;
using System.Runtime.InteropServices;
using System;

namespace Bratania.Services.BankEbics.Adaptor
{
	/// <summary>
	/// Interface IEbicsAdaptor
	/// </summary>
	[Guid("ACF34567-A680-5BCE-03DE-88A8F0147BBD")]
	public interface IEbicsAdaptor : IBrataniaAdaptor
	{
		Guid WizardBank(BankEbicsInfo info);
		Guid ExecuteTransfert(BankEbicsOrder order);
		Guid ExecuteTransfertPaie(BankEbicsOrderPaie order);
		BankEbicsInfo CreateBankEbicsInfo();
		BankEbicsOrder CreateBankEbicsOrder();
		BankEbicsOrderPaie CreateBankEbicsOrderPaie();
		SessionsInfo GetSessionsInfo();
		HistoriquesInfo GetHistoriquesInfo(string guid);
		BanksInfo GetBanques();
		BankInfo GetBanque(string codeBic);
		Guid ExecuteTransfertDontClose(BankEbicsOrder order);
		void CloseApplication();
	}
}

/*
 * Contract of the remote agent reached through a TCP remoting proxy; EbicsAdaptor calls Initialize
 * with application and portal info before every forwarded call.
 */
using System;
using Bratania.Services.BankEbics.Protocol;
using Bratania.Shell.Adaptor;

namespace Bratania.Services.BankEbics.Adaptor
{
	/// <summary>
	/// Interface IEbicsAdaptorAgent
	/// </summary>
	public interface IEbicsAdaptorAgent
	{
		void Initialize(BrataniaApplicationInfo applicationInfo, BrataniaPortalInfo portalInfo);
		Guid WizardBankEbics(BankEbicsInfo info);
		Guid ExecuteTransfert(BankEbicsOrder order);
		Guid ExecuteTransfertPaie(BankEbicsOrderPaie order);
		SessionsInfo GetSessionsInfo();
		/// <summary>
		/// Any exception from this probe makes EbicsAdaptor drop the proxy and reconnect.
		/// </summary>
		void TestAlive(string name);
		HistoriquesInfo GetHistoriquesInfo(string guid);
		BanksInfo GetBanques();
		BankInfo GetBanque(string codeBic);
		Guid ExecuteTransfertDontClose(BankEbicsOrder order);
		void CloseApplication();
	}
}

using System;
using System.Runtime.InteropServices;
using Bratania.Shell.Adaptor;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Bratania.Services.BankEbics.Protocol;


using Bratania.Shell.Kernel;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
// En attendant de faire le merge des assemblies
[assembly: CLSCompliant(true)]
namespace Bratania.Services.BankEbics.Adaptor
{
	/// <summary>
	/// Adapteur BankEbics
	/// </summary>
	public class EbicsAdaptor : BrataniaAdaptor, IEbicsAdaptor
	{
		//-------------------------------------------------------------------------
		#region Public Methods
		/// <summary>
		/// Nom de l'adaptateur
		/// </summary>
		public override string Name
		{
			get { return "BkE bank Adaptor"; }
		}
		/// <summary>
		/// Nom localisé de l'adaptateur
		/// </summary>
		public override string LocalizedName
		{
			get { return "Adaptateur pour les transmissions bancaires EBICS légales"; }
		}
		/// <summary>
		/// Description de l'adaptateur
		/// </summary>
		public override string Description
		{
			get { return "Cet adaptateur permet aux applications de transmettre des ordres/relevés vers les banques EBICS."; }
		}

		public override Version Version
		{
			get { return new Version(1,0); }
		}
		#endregion
		//-------------------------------------------------------------------------
		#region Public Constructors
		/// <summary>
		/// Constructeur de la classe EbicsAdaptor
		/// </summary>
		/// <param name="manager">Gestionnaire de l'adaptateur</param>
		public EbicsAdaptor(BrataniaAdaptorManager manager) : base(manager)
		{
		}
		#endregion
		//-------------------------------------------------------------------------
		#region Private Methods
		/// <summary>
		/// Construction du pointeur sur l'agent
		/// </summary>
		private static IEbicsAdaptorAgent _agent;
		/// <summary>
		/// Reuses the shared agent only if it still answers TestAlive; otherwise it unregisters the
		/// client channel, starts the service and connects a new agent. The agent and channel are
		/// static, so every adaptor instance in the process shares one connection.
		/// </summary>
		private void _initAgent()
		{
			if (_agent != null) 
			{
				try 
				{
					// The current user name is passed so the service can tell who is probing it;
					// any exception here counts as a dead agent.
					_agent.TestAlive(Environment.UserName);
				}
				catch (Exception e) 
				{
					UbiLog.Exception(e);
					// The channel is unregistered before a new one is built, so the name check
					// further down finds no stale registration for the reconnect. It is ours to
					// unregister only if it was registered: another channel may hold its name.
					if (ChannelServices.GetChannel(_clientChannel.ChannelName) == _clientChannel)
						ChannelServices.UnregisterChannel(_clientChannel);
					// Clearing the agent sends the code below into the reconnect branch instead of
					// calling Initialize on a dead proxy.
					_agent = null;
				}
			}

			if (_agent != null) 
			{
				// Initialize is called on every use, even on a live agent, so the service always
				// receives this manager's application and portal info.
				_agent.Initialize(this.Manager.ApplicationInfo, this.Manager.PortalInfo);
			} 
			else 
			{
				// The service is launched before the proxy is built so that the first remote call
				// has something to reach.
				Manager.LaunchBrataniaApplication();

				// insertion de mon channel dans la liste des channels connus du Common Language Runtime
				_clientChannel = new TcpClientChannel();

				// A channel name can be registered only once per process, so registration is
				// skipped when a channel of that name already exists.
				if (ChannelServices.GetChannel(_clientChannel.ChannelName) == null)
				{
					ChannelServices.RegisterChannel(_clientChannel, false);
				}
				
				// The proxy targets the well-known URI shared with the service; changing that
				// constant on one side only breaks the connection.
				_agent = (IEbicsAdaptorAgent) BrataniaRemoting.CreateClientAgent(typeof(IEbicsAdaptorAgent), IEbicsAdaptorAgentRegistration.Uri);

				_agent.Initialize(this.Manager.ApplicationInfo, this.Manager.PortalInfo);
			}
		}
		/// <summary>
		/// Static like the agent: it outlives any single adaptor and is the one unregistered when
		/// the agent stops answering.
		/// </summary>
		private static TcpClientChannel _clientChannel;
		#endregion
		//-------------------------------------------------------------------------
		#region WizardBank
		/// <summary>
		/// Execute le wizard bank d'une commande
		/// </summary>
		/// <param name="info">Informations pour le bank ebics</param>
		/// <returns>GUID de la sessions Ebics</returns>
		public Guid WizardBank(BankEbicsInfo info)
		{
			try
			{
				// Every public entry point trims the working set before calling the agent and then
				// re-checks the connection.
				UbiMemory.TrimWorkingSet();
				_initAgent();

				Guid sessions;

				sessions = _agent.WizardBankEbics(info);

				return sessions;
			}
			catch (Exception e)
			{
				UbiLog.Exception(e);
				// Any failure, remote or local, is logged here and rethrown wrapped in
				// UbiException with an empty message, so callers see only that type.
				throw new UbiException(e, "");
			}
		}
		#endregion
		//-------------------------------------------------------------------------
		#region ExecuteTransfert
		/// <summary>
		/// Execute un transfert de file ebics
		/// </summary>
		/// <param name="order">Ordre Ebics</param>
		/// <returns>GUID de l'historique du transfert</returns>
		public Guid ExecuteTransfert(BankEbicsOrder order)
		{
			try
			{
				UbiMemory.TrimWorkingSet();
				_initAgent();

				Guid historique;

				historique = _agent.ExecuteTransfert(order);

				return historique;
			}
			catch(Exception e)
			{
				UbiLog.Exception(e);
				throw new UbiException(e, "");
			}
		}

		/// <summary>
		/// Same flow as ExecuteTransfert but calls the agent's DontClose variant; the returned Guid
		/// identifies the transfer history.
		/// </summary>
		public Guid ExecuteTransfertDontClose(BankEbicsOrder order)
		{
			try
			{
				UbiMemory.TrimWorkingSet();
				_initAgent();

				Guid historique;

				historique = _agent.ExecuteTransfertDontClose(order);

				return historique;
			}
			catch(Exception e)
			{
				UbiLog.Exception(e);
				throw new UbiException(e, "");
			}
		}

		public Guid ExecuteTransfertPaie(BankEbicsOrderPaie order)
		{
			try
			{
				UbiMemory.TrimWorkingSet();
				_initAgent();

				Guid historique;

				historique = _agent.ExecuteTransfertPaie(order);

				return historique;
			}
			catch(Exception e)
			{
				UbiLog.Exception(e);
				throw new UbiException(e, "");
			}
		}


		#endregion
		//-------------------------------------------------------------------------
		#region CreateBankEbicsInfo
		/// <summary>
		/// Crée une classe BankEbicsInfo serializable pour les appels COM 
		/// </summary>
		/// <returns>Instance de BankEbicsInfo</returns>
		public BankEbicsInfo CreateBankEbicsInfo()
		{
            // No agent call is made, so this works even when the service is not running.
            return new Bratania.Services.BankEbics.Protocol.BankEbicsInfo();
		}
		#endregion
		//-------------------------------------------------------------------------
		#region CreateBankEbicsOrder
		/// <summary>
		/// Crée une classe BankEbicsOrder serializable pour les appels COM 
		/// </summary>
		/// <returns>Instance de BankEbicsOrder</returns>
		public BankEbicsOrder CreateBankEbicsOrder()
		{
            return new Bratania.Services.BankEbics.Protocol.BankEbicsOrder();
		}
		#endregion
		//-------------------------------------------------------------------------
		#region CreateBankEbicsOrderPaie
		/// <summary>
		/// Crée une classe BankEbicsOrderPaie serializable pour les appels COM 
		/// </summary>
		/// <returns>Instance de BankEbicsOrderPaie</returns>
		public BankEbicsOrderPaie CreateBankEbicsOrderPaie()
		{
            return new Bratania.Services.BankEbics.Protocol.BankEbicsOrderPaie();
		}
		#endregion
		//-------------------------------------------------------------------------
		#region GetSessions
		/// <summary>
		/// Retourne la liste des sessions de l'utilisateur courant
		/// </summary>
		/// <returns>Un object serializable SessionsInfo</returns>
		public SessionsInfo GetSessionsInfo()
		{

			try
			{
				Valdera.Kernel.Diagnostics.UbiMemory.TrimWorkingSet();
				_initAgent();
                SessionsInfo SessionsInfo = _agent.GetSessionsInfo();
				return SessionsInfo;
			}
			catch (Exception e)
			{
				UbiLog.Exception(e);
				throw new UbiException(e, "");
			}
		}
		#endregion
		//-------------------------------------------------------------------------
		#region GetHistoriques
		/// <summary>
		/// Retourne la liste des historiques de l'utilisateur courant
		/// </summary>
		/// <returns>Un object serializable HistoriquesInfo</returns>
		public HistoriquesInfo GetHistoriquesInfo(string guid)
		{

			try
			{
				Valdera.Kernel.Diagnostics.UbiMemory.TrimWorkingSet();
				_initAgent();
                // The guid string goes to the agent unchanged; no format check is made here.
                HistoriquesInfo HistoriquesInfo = _agent.GetHistoriquesInfo(guid);
                return HistoriquesInfo;
			}
			catch (Exception e)
			{
				UbiLog.Exception(e);
				throw new UbiException(e, "");
			}
		}
		#endregion
		//-------------------------------------------------------------------------
		#region GetBanques
		/// <summary>
		/// Retourne la liste des banques pour l'utilisateur courant
		/// </summary>
		/// <returns>Un object serializable BanksInfo</returns>
		public BanksInfo GetBanques()
		{

			try
			{
				Valdera.Kernel.Diagnostics.UbiMemory.TrimWorkingSet();
				_initAgent();
                BanksInfo BanksInfo = _agent.GetBanques();
				return BanksInfo;
			}
			catch (Exception e)
			{
				UbiLog.Exception(e);
				throw new UbiException(e, "");
			}
		}
		#endregion
		//-------------------------------------------------------------------------
		#region GetBanque
		/// <summary>
		/// Retourne la banque pour l'utilisateur courant
		/// </summary>
		/// <returns>Un object serializable BankInfo</returns>
		public BankInfo GetBanque(string codeBic)
		{

			try
			{
				Valdera.Kernel.Diagnostics.UbiMemory.TrimWorkingSet();
				_initAgent();
                BankInfo BankInfo = _agent.GetBanque(codeBic);
				return BankInfo;
			}
			catch (Exception e)
			{
				UbiLog.Exception(e);
				throw new UbiException(e, "");
			}
		}
		#endregion
		//-------------------------------------------------------------------------
		#region CloseApplication
		/// <summary>
		/// Ferme l'application Ebics de l'utilisateur
		/// </summary>
		public void CloseApplication()
		{
			try
			{
				Valdera.Kernel.Diagnostics.UbiMemory.TrimWorkingSet();
				_initAgent();
				// Goes through _initAgent first, so a service that is not running is started only
				// to be told to close.
				_agent.CloseApplication();
			} 
			catch (Exception e) 
			{
				UbiLog.Exception(e);
				throw new UbiException(e, "");
			}
		}
		#endregion
		//-------------------------------------------------------------------------
	}
}
